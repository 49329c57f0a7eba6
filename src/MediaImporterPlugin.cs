/*
 * Lets the user scan images and import chosen scans into an event folder, picks item templates by
 * media type, and hosts a screen that lists import sources and launches one. ScannerImportPlugin
 * builds its view in InitializeCore and wires all handlers on the view's first Loaded. OnCleanup
 * unwires them and drops the view. Choosing a device in the combo box or pressing the scan button
 * starts a scan on the shared GGDeviceIOManager and locks the view until the scanner application
 * closes. Each scanned image is added to the media list through the dispatcher. Import copies the
 * selected items into the data model, opens an ImportingPlugin and hands the items to the device
 * manager; the completion event is then merged through MergeToMLE. MediaImporterPlugin runs a
 * chosen entry point as an external plugin and wraps the caller's callbacks so its own view is
 * shown again first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

using System.Windows.Threading;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.SharedUI;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.MediaImporter
{
	/// <summary>
	/// 扫描仪导入插件
	/// </summary>
	[PluginInfoAttribute("Import", "A273D36A-29BB-46d4-A120-22CD40C12963")]
    public class ScannerImportPlugin : DeviceImportPlugin
    {
        #region Member Definition

        protected string _FolderPath;

        private ScannerImportView _ScannerImportView;
		private ScannerImportViewModel _ScannerImportViewModel;
		private ImportingPlugin _ImportingPlugin;
        /// <summary>
        /// Stops a second import from starting while one is running; ImportButton_Click sets it,
        /// and it is cleared when the event folder setup fails and in OnCleanup.
        /// </summary>
        private bool _ImportStart = false;
        /// <summary>
        /// One-shot switch for the select-all handler: code sets it to false just before changing
        /// the check box, so that one Checked or Unchecked event leaves the list selection alone;
        /// the handler sets it back to true.
        /// </summary>
        private bool _IsSelectAllWork = true;

        #endregion

        #region Constructor

        public ScannerImportPlugin()
            : base()
        {
            // Imports default to the user's pictures folder; the title, description and thumbnail
            // shown in the importer list come from the plugin's resources.
            _DefaultImportFolder = EnvironmentHelper.GetMyPictures();
            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_SCANNER");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_SCANNER");
            _thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromScanner.png", UriKind.RelativeOrAbsolute));
        }

        #endregion

        #region Public Method

        public override void ClearCurrentDeviceAndDeviceList()
        {
            ImportDeviceDataModel.ClearCurrentDeviceAndDeviceList();
        }

        public void AddDevice(MediaScannerDevice scannerDevice)
        {
            ImportDeviceDataModel.DeviceList.Add(scannerDevice);
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// Resets the selection UI and disables the import and scan buttons, then makes the device
        /// current. A non-null device starts a scan at once, and the whole view stays disabled with
        /// app exit blocked until ScannerAPClose runs EnableImportView. A null device, for example
        /// when the combo selection is cleared, only re-enables the view.
        /// </summary>
        protected void SetCurrentDevice(MediaScannerDevice scannerDevice)
        {
            _ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            _ScannerImportView.SelectItemPanel.EnableControl(false);
            _ScannerImportView.SelectItemPanel.MediaListBox.SetScrollOffset(0);
            _ScannerImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            _ScannerImportView.ScannerButton.IsEnabled = false;
            this.WaitProgressingWork();
            ImportDeviceDataModel.CurrentMediaDevice = scannerDevice;
            if (scannerDevice != null)
            {
                _appService.HeaderController.AllowsExitApp = false;
                GGDeviceIOManager.GetInstance().ScannerScan(scannerDevice.DeviceIODevice);
                _ScannerImportView.IsEnabled = false;
            }
            else
            {
                _ScannerImportView.IsEnabled = true;
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// Both this property and ScannerImportDataModel return the same object from the view
        /// model, typed for base-class code and for this class; they can only be read after
        /// CreateViewModel has run.
        /// </summary>
        protected override ImportDeviceDataModel ImportDeviceDataModel
        {
            get
            {
                return _ScannerImportViewModel.ScannerImportDataModel;
            }
        }

        protected ScannerImportDataModel ScannerImportDataModel
        {
            get
            {
                return _ScannerImportViewModel.ScannerImportDataModel;
            }
        }

        protected override UIElement ImportDeviceView
        {
            get
            {
                return _ScannerImportView;
            }
        }

        #endregion

        /// <summary>
        /// Binds the combo box to the device list and attaches the selection handler before
        /// choosing an item, so the initial choice already runs SetCurrentDevice and starts a scan.
        /// The device named by GetActiveDeviceName wins, otherwise the first one: with devices [A,
        /// B] and active name "B", B is selected; with no match, A is. With an empty list nothing
        /// is selected and no scan starts.
        /// </summary>
        private void InstallDeviceChangeSetting()
        {
            _ScannerImportView.ChooseDevicePanel.DeviceComboBox.ItemsSource = ImportDeviceDataModel.DeviceList;
            _ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectionChanged += DeviceComboBox_SelectionChanged;
          
            if (ImportDeviceDataModel.DeviceList.Count > 0)
            {
                string lastDeviceName = GetActiveDeviceName();
                foreach (MediaDevice mediaDevice in ImportDeviceDataModel.DeviceList)
                {
                    if (mediaDevice.DeviceName == lastDeviceName)
                    {
                        _ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem = mediaDevice;
                        break;
                    }
                }
                // An index of -1 means the loop found no device with the active name.
                if (_ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex == -1)
                {
                    _ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                }

            }
        }

        /// <summary>
        /// Only the selection handler is detached; the combo box keeps its ItemsSource.
        /// </summary>
        private void UnInstallDeviceChangeSetting()
        {
            _ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectionChanged -= DeviceComboBox_SelectionChanged;
        }

		/// <summary>
		/// Runs once per view: the _Loaded flag and the self-removal guard against repeated Loaded
		/// events. Device selection is installed near the end because it may start a scan at once,
		/// so the list binding and the scan events must already be wired. The busy cursor is closed
		/// last.
		/// </summary>
		private void _ScannerImportView_Loaded(object sender, RoutedEventArgs e)
		{
			if (_Loaded)
			{
				return;
			}
			if (_ScannerImportView == null)
			{
				return;
			}
			_Loaded = true;
			_ScannerImportView.Loaded -= _ScannerImportView_Loaded;
            // The skip-old option is hidden and disabled for scanner imports.
            _ScannerImportView.ImportControlPanel.SkipOldStackPanel.Visibility = Visibility.Hidden;
			_ScannerImportView.ImportControlPanel.SkipOldStackPanel.IsEnabled = false;

			SetEventView();

			ReLayoutView();

			// Scanned items use the scanner item template and are bound to the model's
			// MediaItemCollection.
			_ScannerImportView.SelectItemPanel.MediaListBox.ItemTemplate = _ScannerImportView.Resources["ImportImageItemTemplateForScanner"] as DataTemplate;
			_ScannerImportView.SelectItemPanel.MediaListBox.ItemsSource = ImportDeviceDataModel.MediaItemCollection;

            InstallNewEventPanelSetting(_ScannerImportView.NewEventPanel);

            _ScannerImportView.SelectItemPanel.SelectAllCheckBox.Checked += new RoutedEventHandler(SelectAllCheckBox_Checked);
            _ScannerImportView.SelectItemPanel.SelectAllCheckBox.Unchecked += new RoutedEventHandler(SelectAllCheckBox_Checked);
            
            _ScannerImportView.SelectItemPanel.ResizeSlider.Value = 150;

            _ScannerImportView.ScannerButton.Click += new RoutedEventHandler(ScannerButton_Click);
            _ScannerImportView.ImportControlPanel.ImportButton.Click += new RoutedEventHandler(ImportButton_Click);
            _ScannerImportView.ImportControlPanel.ExitButton.Click += ExitButton_Click;
            _ScannerImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged += new SelectionChangedEventHandler(MediaListBox_GroupLBSelectionChanged);
         
            // GGDeviceIOManager is a process-wide instance, so these subscriptions outlive the
            // view; OnCleanup must remove them, because the handlers use _ScannerImportView, which
            // OnCleanup sets to null.
            GGDeviceIOManager.GetInstance().ScannerScanCompleted += ScannerImportPlugin_ScannerScanCompleted;
            GGDeviceIOManager.GetInstance().ScannerAPClose += ScannerImportPlugin_ScannerAPClose;
            
            InstallDeviceChangeSetting();
            InstallDeviceNotify();

            _appService.BusyCursor.Close();
        }

        /// <summary>
        /// The scanner-closed notification is passed to the dispatcher so that the view is changed
        /// through it; the argument goes to EnableImportView unchanged.
        /// </summary>
        private void ScannerImportPlugin_ScannerAPClose(object o)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(EnableImportView), o);
        }

        /// <summary>
        /// Undoes the lock set when a scan started: the view and the scan button are enabled again,
        /// select-all only when at least one item exists, the window gets focus back and the app
        /// may exit again.
        /// </summary>
        private void EnableImportView(object o)
        {
            _ScannerImportView.IsEnabled = true;
            _ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsEnabled = 0 < ImportDeviceDataModel.MediaItemList.Count;
            _ScannerImportView.ScannerButton.IsEnabled = true;
            Window win = Window.GetWindow(_ScannerImportView);
            win.Focus();
            _appService.HeaderController.AllowsExitApp = true;
        }

        /// <summary>
        /// Starts another scan on the current device and locks the view in the same way as
        /// SetCurrentDevice, until ScannerAPClose re-enables it.
        /// </summary>
        private void ScannerButton_Click(object sender, RoutedEventArgs e)
        {
            GGDeviceIOManager.GetInstance().ScannerScan(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            _ScannerImportView.IsEnabled = false;
            _appService.HeaderController.AllowsExitApp = false;
        }

        /// <summary>
        /// Each finished scan arrives as a bitmap and its file path; the item is built here, and
        /// the list is updated through the dispatcher at Input priority.
        /// </summary>
        private void ScannerImportPlugin_ScannerScanCompleted(System.Windows.Media.Imaging.BitmapSource bs, string strFilePath)
        {
            ImportItem importItem = new ImportScannerItem(bs, strFilePath);
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(ScannerImportPlugin_ScannerScanCompleted2), importItem);
        }

      
        /// <summary>
        /// A new item means not all items are selected any more, so a checked select-all box is
        /// unchecked with _IsSelectAllWork false, and the items already selected stay selected.
        /// </summary>
        private void ScannerImportPlugin_ScannerScanCompleted2(object scannedItem)
        {
            ImportScannerItem importItem = scannedItem as ImportScannerItem;
            ImportDeviceDataModel.MediaItemList.Add(importItem);
            // Cancel SelectAll;
            if (_ScannerImportView != null)
            {
                if (_ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked == true)
                {
                    _IsSelectAllWork = false;
                    _ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
                }
            }
           
        }

        /// <summary>
        /// Gathers the selected scans and runs one import; the _ImportStart guard ignores clicks
        /// while an import is running or after cleanup.
        /// </summary>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ImportStart || _ScannerImportView == null)
            {
                return;
            }
            _ImportStart = true;
            // Per-import state is reset first, so the folder, item list, unmonitored folders and
            // total size describe only this run; ImportFolder is read again below, after the event
            // folder setup.
            ImportDeviceDataModel.ImportFolder = string.Empty;
            ImportDeviceDataModel.SelectedMediaItemList.Clear();

            _UnMonitorFolder = String.Empty;
            _MultiImport_UnMonitorFolderList.Clear();
            ImportDeviceDataModel.ImportTotalSize = 0;

            // The list only ever receives ImportScannerItem objects from
            // ScannerImportPlugin_ScannerScanCompleted2, which this typed loop relies on.
            foreach (ImportScannerItem itemSelected in _ScannerImportView.SelectItemPanel.MediaListBox.GLBSelectedItems)
            {
                ImportDeviceDataModel.AddImportItem(itemSelected);
            }

            // When the event folder setup returns false, nothing is started and _ImportStart is
            // cleared so the button can be used again.
            if (SingleImport_ImportToEventSetting(FolderType.Pictures))
            {
                _ScannerImportView.IsEnabled = false;

                // The handler detaches itself when it runs, so each import adds exactly one
                // subscription.
                GGDeviceIOManager.GetInstance().ImportCompleted += ScannerImportPlugin_ImportCompleted;

                _CanRefresh = false;// do not allow to refresh in importing

                if (_ImportingPlugin == null)
                {
                    // A single ImportingPlugin is created on first use and reused for later
                    // imports with new data.
                    _ImportingPlugin = new ImportingPlugin(this.Title);
                }

                _ImportingPlugin.SetImportDatas(ImportDeviceDataModel.SelectedMediaItemList);

                // The progress plugin is opened before the device manager is asked to import, and
                // its abort and complete callbacks go back to the base class.
                _appService.ExecuteExternalPlugin(_ImportingPlugin, ExecutePurpose.Edit,null, AbortCallback, CompleteCallback);

                GGDeviceIOManager.GetInstance().ImportScannedImages(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, 
                    ImportDeviceDataModel.SelectedMediaItemList, ImportDeviceDataModel.ImportFolder);
            }
            else
            {

                _ImportStart = false;
            }
        }

        /// <summary>
        /// Keeps the import button and the select-all box in step with the list selection. Example
        /// with 5 items: 0 selected disables Import and returns early; 4 selected while the box is
        /// checked unchecks it with suppression, so the 4 stay selected; 5 selected checks it with
        /// _IsSelectAllWork true.
        /// </summary>
        void MediaListBox_GroupLBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int nItemCount = _ScannerImportView.SelectItemPanel.MediaListBox.GLBSelectedItems.Count;
            if (nItemCount > 0)
            {
                _ScannerImportView.ImportControlPanel.ImportButton.IsEnabled = true;
            }
            else
            {
                _ScannerImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            }

            if (nItemCount != _ScannerImportView.SelectItemPanel.MediaListBox.Items.Count && _ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked==true)
            {
                _IsSelectAllWork=false;
                _ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            }

            if (nItemCount == 0)
            {
                return;
            }
            if (nItemCount == _ScannerImportView.SelectItemPanel.MediaListBox.Items.Count)
            {
                _IsSelectAllWork=true;
                _ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true;
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked: checked selects every item, unchecked clears the
        /// selection, unless a one-shot suppression is pending.
        /// </summary>
        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!_IsSelectAllWork)
            {
                _IsSelectAllWork = true;
                return;
            }
            if (_ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked == true)
            {
                _ScannerImportView.SelectItemPanel.MediaListBox.SelectAll();
            }
            else
            {
               _ScannerImportView.SelectItemPanel.MediaListBox.ClearSelectedItems();
            }

           
        }

        /// <summary>
        /// The selected item is cast to MediaScannerDevice; a cleared selection gives null, which
        /// SetCurrentDevice treats as no device.
        /// </summary>
        private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCurrentDevice(_ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem as MediaScannerDevice);
        }

        /// <summary>
        /// Detaches itself so the next import subscribes again cleanly, and passes the first result
        /// element to MergeToMLE through the dispatcher; the array must hold at least one element.
        /// </summary>
        private object ScannerImportPlugin_ImportCompleted(object[] objectArray)
        {
            GGDeviceIOManager.GetInstance().ImportCompleted -= ScannerImportPlugin_ImportCompleted;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(MergeToMLE), objectArray[0]);
            return null;
        }

        /// <summary>
        /// Only device IO plugins in the scanner category are initialized.
        /// </summary>
        protected override void InitializeEachDeviceCategory()
        {
            GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory.SupportCategories_Scanner);
        }

        /// <summary>
        /// Only the view is created here; its controls are wired in the Loaded handler once the
        /// view is shown.
        /// </summary>
        protected override bool InitializeCore()
		{
            base.InitializeCore();
			_ScannerImportView = new ScannerImportView();
			_ScannerImportView.Loaded += new RoutedEventHandler(_ScannerImportView_Loaded);
			return true;
		}

		/// <summary>
		/// Reverses the wiring done on Loaded. Removing a new delegate instance works because
		/// delegates compare equal by target and method. The view and _Loaded are reset last, so
		/// the next InitializeCore and Loaded pass wires everything again.
		/// </summary>
		protected override void OnCleanup()
		{
			base.OnCleanup();
			PluginClearMemory();
            _ScannerImportView.SelectItemPanel.MediaListBox.ItemTemplate = null;
            _ScannerImportView.SelectItemPanel.MediaListBox.ItemsSource = null;

            UnInstallNewEventPanelSetting();

            _ScannerImportView.SelectItemPanel.SelectAllCheckBox.Checked -= new RoutedEventHandler(SelectAllCheckBox_Checked);
            _ScannerImportView.SelectItemPanel.SelectAllCheckBox.Unchecked -= new RoutedEventHandler(SelectAllCheckBox_Checked);
            _ScannerImportView.ScannerButton.Click -= new RoutedEventHandler(ScannerButton_Click);
            _ScannerImportView.ImportControlPanel.ImportButton.Click -= new RoutedEventHandler(ImportButton_Click);
            _ScannerImportView.ImportControlPanel.ExitButton.Click -= ExitButton_Click;
            _ScannerImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged -= new SelectionChangedEventHandler(MediaListBox_GroupLBSelectionChanged);
            GGDeviceIOManager.GetInstance().ScannerScanCompleted -= ScannerImportPlugin_ScannerScanCompleted;
            GGDeviceIOManager.GetInstance().ScannerAPClose -= ScannerImportPlugin_ScannerAPClose;

            UnInstallDeviceChangeSetting();
            UnInstallDeviceNotify();

            _ImportStart = false;
            _ScannerImportView = null;
            _Loaded = false;
            ImportHelper.ForceGC();
        }
        
        protected override void OnExecuteCore()
        {
            if (null != _appService)
            {
                _appService.Navigate(_ScannerImportView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.AlwaysExpanded);
            }
		}

        /// <summary>
        /// Seeds the device list with every MediaScannerDevice the device manager already knows
        /// about; devices that appear later come through DeviceAdded.
        /// </summary>
        public override void Initplugin()
        {
            base.Initplugin();

            foreach (MediaDevice mediaDevice in GGDeviceIOManager.GetInstance().DeviceList)
            {
                if (mediaDevice is MediaScannerDevice)
                {
                    AddDevice(mediaDevice as MediaScannerDevice);
                }
            }
        }

        /// <summary>
        /// Shows progress and clears the list selection while the view exists; after cleanup the
        /// view is null, and only the data model's items are cleared.
        /// </summary>
        protected override void PluginClearMediaItemList(double dbProgressValue)
        {
            if (_ScannerImportView != null)
            {
                _ScannerImportView.ImportControlPanel.EnumProgress.Value = dbProgressValue;
                _ScannerImportView.SelectItemPanel.MediaListBox.ClearSelectedItems();
            }
            ScannerImportDataModel.ClearMediaItemList();
        }

        /// <summary>
        /// Checks select-all only while the box is enabled; its Checked handler then selects every
        /// item.
        /// </summary>
        protected override void SelectAllBehavior()
        {
            if (_ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsEnabled)
            {
                _ScannerImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true;
            }
        }

        protected override void RefreshBehavior()
        {
        }

        /// <summary>
        /// Scanned items are shown without groups or group labels, and automatic import-date
        /// support is turned off for this plugin.
        /// </summary>
        protected override void ReLayoutView()
        {
            base.ReLayoutView();

            _AutoCreateImportDateSupport = false;

            _ScannerImportView.SelectItemPanel.MediaListBox.GroupLableTemplate = null;
            _ScannerImportView.SelectItemPanel.MediaListBox.GroupProperty = "";
            _ScannerImportView.SelectItemPanel.MediaListBox.GroupConverter = null;
        }

		protected override void CreateViewModel()
		{
			_ScannerImportViewModel = new ScannerImportViewModel();
		}

		protected override void DeleteViewModel()
		{
			_ScannerImportViewModel = null;
		}

        /// <summary>
        /// Device changes are passed to the dispatcher at Send, its highest priority, so the list
        /// and combo box are changed through it.
        /// </summary>
        protected override void DeviceAdded(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }

        /// <summary>
        /// Devices other than scanners fail the cast and are not added. When the list has exactly
        /// one device afterwards, it is selected, which runs SetCurrentDevice and starts a scan;
        /// for example, plugging a scanner into an empty list starts scanning at once.
        /// </summary>
        private void DeviceAdded2(object o)
        {
            MediaScannerDevice mediaScannerDevice = o as MediaScannerDevice;
            if (mediaScannerDevice != null)
            {
                AddDevice(mediaScannerDevice);
            }

            if (ImportDeviceDataModel.DeviceList.Count == 1)
            {
                _ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
            mediaScannerDevice = null;
        }

        protected override void DeviceRemoved(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }

        /// <summary>
        /// When the current device is removed and another remains, the combo box first moves to a
        /// different device, while the old indices are still valid, and the device is removed after
        /// that. With [A, B, C]: removing current A selects B (index 1), removing current B or C
        /// selects A (index 0). Devices not in the list are ignored.
        /// </summary>
        private void DeviceRemoved2(object o)
        {
            MediaScannerDevice mediaScannerDevice = o as MediaScannerDevice;
            if (mediaScannerDevice == null)
            {
                return;
            }
            if (ImportDeviceDataModel.DeviceList.Contains(mediaScannerDevice))
            {
                if (ImportDeviceDataModel.CurrentMediaDevice == mediaScannerDevice && ImportDeviceDataModel.DeviceList.Count > 1 &&
                    _ScannerImportView != null)
                {
                    if (ImportDeviceDataModel.DeviceList.IndexOf(mediaScannerDevice) == 0)
                    {
                        _ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 1;
                    }
                    else
                    {
                        _ScannerImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                    }
                }
                ImportDeviceDataModel.DeviceList.Remove(mediaScannerDevice);
            }
            mediaScannerDevice = null;
        }

    }


	/// <summary>
	/// 抓拍图像或者摄像的导入项模板选择内部类
	/// </summary>
	public class ImportItemTemplateSelector : DataTemplateSelector
	{
		private DataTemplate _ImageTemplate;
		private DataTemplate _VideoTemplate;
        private DataTemplate _DVDTemplate;
        private DataTemplate _AudioTemplate;

		public DataTemplate ImageTemplate
		{
			get
			{
				return _ImageTemplate;
			}
			set
			{
				_ImageTemplate = value;
			}
		}

		public DataTemplate VideoTemplate
		{
			get
			{
				return _VideoTemplate;
			}
			set
			{
				_VideoTemplate = value;
			}
		}

		public DataTemplate DVDTemplate
		{
			get
			{
				return _DVDTemplate;
			}
			set
			{
				_DVDTemplate = value;
			}
		}

        public DataTemplate AudioTemplate
        {
            get
            {
                return _AudioTemplate;
            }
            set
            {
                _AudioTemplate = value;
            }
        }

		/// <summary>
		/// Items that are not ImportFileItem, null included, get the DVD template; video and audio
		/// get their own templates, and every other media type gets the image template.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			ImportFileItem fileItem = item as ImportFileItem;
            if (fileItem == null)
            {
                return _DVDTemplate;
            }
            if (fileItem.MediaType == _EFileMediaType.kVideo)
            {
                return _VideoTemplate;
            }
            else if (fileItem.MediaType == _EFileMediaType.kAudio)
            {
                return _AudioTemplate;
            }
            else
            {
                return _ImageTemplate;
            }
			
		}
	}

    /// <summary>
    /// 摄像头抓拍的导入项模板选择内部类
    /// </summary>
    public class ImportCaptureItemTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _ImageTemplate;
        private DataTemplate _VideoTemplate;

        public DataTemplate ImageTemplate
        {
            get
            {
                return _ImageTemplate;
            }
            set
            {
                _ImageTemplate = value;
            }
        }

        public DataTemplate VideoTemplate
        {
            get
            {
                return _VideoTemplate;
            }
            set
            {
                _VideoTemplate = value;
            }
        }

        /// <summary>
        /// Video capture items get the video template; every other media type gets the image
        /// template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ImportCaptureItem captureItem = item as ImportCaptureItem;
            if (captureItem.MediaType == _EFileMediaType.kVideo)
            {
                return _VideoTemplate;
            }
            else
            {
                return _ImageTemplate;
            }
        }
    }

    [PluginInfo("Import", "C35FEB3C-AC45-436c-B41D-99E18B5D7CD6")]
    public class MediaImporterPlugin : MediaPluginBase
    {
        /// <summary>
        /// Callbacks from the last ExecuteImportPlugin caller; each is called at most once and then
        /// cleared by the wrapper callbacks below.
        /// </summary>
        ExternalPluginCallback _abortCallback = null;
        ExternalPluginCallback _completeCallback = null;
        MediaImporterView _MediaImporterView = null; //V of MVVM
        MediaImporterViewModel _MediaImporterViewModel = null; //VM of MVVM
        IMediaLibrary _MediaLibrary = null;
        bool _Loaded = false;

        public MediaImporterPlugin()
        {
        }

        /// <summary>
        /// Taken from the application service the first time it is read and kept afterwards.
        /// </summary>
        public IMediaLibrary MediaLibrary
        {
            get
            {
                if (this._MediaLibrary == null)
                {
                    this._MediaLibrary = _appService.MediaLibrary;
                }
                return this._MediaLibrary;
            }
        }

        /// <summary>
        /// Looks for the entry point whose runtime type is exactly the given type (a subclass does
        /// not match), stores the caller's callbacks and runs that plugin with this class's wrapper
        /// callbacks. When nothing matches, nothing runs and the callbacks are not stored.
        /// </summary>
        public void ExecuteImportPlugin(System.Type type, System.Collections.Generic.IList<IMediaBase> mediaItemList, Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback abortCallback, Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback completeCallback)
        {
            foreach (object plugin in _MediaImporterViewModel.MediaImporterDataModel.EntryPoints)
            {
                if (type == plugin.GetType())
                {
                    this._abortCallback = abortCallback;
                    this._completeCallback = completeCallback;
                    
                    DeviceImportPlugin instance = plugin as DeviceImportPlugin;
                    _appService.ExecuteExternalPlugin(instance, Cyrofen.FensaVik.PluginCommon.ExecutePurpose.Import, mediaItemList, new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(AbortCallback), new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(CompleteCallback));
                    break;
                }
            }
        }

        /// <summary>
        /// Binds the entry-point list and the double-click handler only on the first Loaded after
        /// the view is created.
        /// </summary>
        void _MediaImporterView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this._Loaded || null == this._MediaImporterView)
            {
                return;
            }
            this._Loaded = true;
            this._MediaImporterView.DeviceListBox.ItemsSource = this._MediaImporterViewModel.MediaImporterDataModel.EntryPoints;
            this._MediaImporterView.PreviewMouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this._MediaImporterView_PreviewMouseDoubleClick);
        }

        /// <summary>
        /// A double-click anywhere in the view is traced up to its ListBoxItem, and that item's
        /// DataContext is the plugin to run. No caller callbacks are stored here, so the wrappers
        /// only show this view again, apart from any callbacks left over from an earlier
        /// ExecuteImportPlugin call.
        /// </summary>
        void _MediaImporterView_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ListBoxItem deviceListItem = CommonOperation.FindAncestor(typeof(ListBoxItem), e.OriginalSource as System.Windows.UIElement) as ListBoxItem;
            if (deviceListItem != null)
            {
                DeviceImportPlugin plugin = deviceListItem.DataContext as DeviceImportPlugin;
                _appService.ExecuteExternalPlugin(plugin, Cyrofen.FensaVik.PluginCommon.ExecutePurpose.Import, null, new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(AbortCallback), new Cyrofen.FensaVik.PluginCommon.ExternalPluginCallback(CompleteCallback));
            }
        }

        /// <summary>
        /// Shows the importer view again, then calls the stored caller callback once and clears it,
        /// so a later launch from the list does not call it a second time.
        /// </summary>
        void AbortCallback(IMediaPlugin externalPlugin)
        {
            OnExecuteCore();
            if (_abortCallback != null)
            {
                _abortCallback(externalPlugin);
                _abortCallback = null;
            }
        }

        /// <summary>
        /// Works like AbortCallback, for a completed run.
        /// </summary>
        void CompleteCallback(IMediaPlugin externalPlugin)
        {
            OnExecuteCore();
            if (_completeCallback != null)
            {
                _completeCallback(externalPlugin);
                _completeCallback = null;
            }
        }

        /// <summary>
        /// The view and its view model are created together; the view's controls are bound on its
        /// Loaded event.
        /// </summary>
        protected override bool InitializeCore()
        {
            base.InitializeCore();
            //Prepare controls of MVVM
            _MediaImporterView = new MediaImporterView();
            _MediaImporterViewModel = new MediaImporterViewModel();
            _MediaImporterView.Loaded += new System.Windows.RoutedEventHandler(_MediaImporterView_Loaded);
            return true;
        }

        protected override void OnExecuteCore()
        {
            if (_appService != null)
            {
                _appService.Navigate(this._MediaImporterView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Closed); //View UI initialize
            }
        }
         
        protected override void OnCleanup()
        {
            base.OnCleanup();
            _MediaImporterView.DeviceListBox.ItemsSource = null;
        }

        /// <summary>
        /// The header title is set to this plugin's title before it runs.
        /// </summary>
        protected override void OnPreExecuteCore()
        {
            this._appService.HeaderController.MainTitle = base.Title;
            
        }
    }
}
