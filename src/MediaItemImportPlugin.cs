/*
 * Lists the pictures, videos and audio files of a chosen folder, or the titles and chapters of a
 * video disc, lets the user select them, and hands the selection to a device I/O manager for
 * import. Picking a folder in the tree view stops any running enumeration, clears the list,
 * chooses a device and starts a new enumeration. The manager's callbacks are passed to the UI
 * dispatcher, where file items are inserted in path order and disc results fill the title,
 * subtitle and language lists. A counter of started enumerations decides whether results are kept.
 * The _IsSelectAllWork flag stops the select-all check box and the list selection from
 * re-triggering each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.Create;
using Cyrofen.FensaVik.SharedUI;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "6E9F13EF-FA02-42c0-B86A-E0E58FBA1322")]
    
    /// <summary>
    /// Import plug-in class
    /// </summary>
    public class MediaItemImportPlugin : DeviceImportPlugin 
    {
        public delegate void GetAllMediaItemThumbnailCompletedEventHandler();
        /// <summary>
        /// Backing delegate for GetAllMediaItemThumbnailCompletedEvent. It is invoked from a
        /// dispatcher task once the number of finished thumbnails equals the item count fixed at
        /// 100 percent enumeration progress. OEMInstallPluginMiscSetting subscribes the auto-import
        /// handler to it.
        /// </summary>
        private GetAllMediaItemThumbnailCompletedEventHandler m_GetAllMediaItemThumbnailCompletedEventHandler;
        /// <summary>
        /// When there's an imported device attached, the import should be started automaticly
        ///  after the thumbnails of all media items had created.
        /// </summary>
        public event GetAllMediaItemThumbnailCompletedEventHandler GetAllMediaItemThumbnailCompletedEvent
        {
            add
            {
                m_GetAllMediaItemThumbnailCompletedEventHandler += value;
            }
            remove
            {
                m_GetAllMediaItemThumbnailCompletedEventHandler -= value;
            }
        }

        public bool _importVisibility = true;
        public string _defaultImportFolderPath = "";
        /// <summary>
        /// AutoImportMode makes the thumbnail-completed handler press Import by itself.
        /// AutoExitMode makes the add-to-MLE finished handler press the panel's OK button.
        /// </summary>
        public bool AutoImportMode = false;
        public bool AutoExitMode = false;
        /// <summary>
        /// Passed to EnumObjects as nSearchSubFolder: 0 lists only the selected folder, and 1 also
        /// lists its sub-folders.
        /// </summary>
        public int _IsRecursiveSearch = 0;
        /// <summary>
        /// Copied to the importing plug-in in Import. In auto-import mode with nothing to import,
        /// it makes the plug-in show a warning and press Exit.
        /// </summary>
        public bool _customizedForFJ = false;

        // Opacity of the import icon and play handle of an item: shown, or hidden.
        protected const double DISPLAY_ITEM_OPACITY = 1.0;
        protected const double HIDDEN_ITEM_OPACITY = 0.0;

        protected MediaItemImportView _MediaItemImportView;
        protected MediaItemImportViewModel _MediaItemImportViewModel;
        protected ImportingPlugin _ImportingPlugin;
        private DVDType _DVDType;
        protected string _FolderPath;
        protected bool _ImportStart;
        /// <summary>
        /// Number of listed items already found in the media library. In skip-old mode the
        /// selection handler subtracts it from the displayed count before comparing that count with
        /// the selection.
        /// </summary>
        private int _HasImportedItemCount;
        private bool _ExecuteByProxy;
        /// <summary>
        /// _enumMediaItemCount takes the list size when enumeration reports 100 percent, and
        /// _curGetThumbnailMediaItemCount counts finished thumbnails. When the two are equal, the
        /// end-of-thumbnails work runs.
        /// </summary>
        private int _enumMediaItemCount;
        private int _curGetThumbnailMediaItemCount;
        protected PlayHandle _PlayHandle;
        /// <summary>
        /// _D3DSurfaceObj holds the surface object from the last surface-ready notice and
        /// _D3DSurfacePtr holds its IUnknown pointer. Each pointer taken is given back once through
        /// Marshal.Release.
        /// </summary>
        private object _D3DSurfaceObj;
        /// <summary>
        /// Indexes of checked disc titles. NotifyChekcBox_Check keeps them free of duplicates, and
        /// they are sorted before import.
        /// </summary>
        private List<uint> _SelectedTitleList = new List<uint>();
        /// <summary>
        /// When false, the next SelectAllCheckBox_Checked call only sets it back to true and
        /// returns, so a check-box change made by code does not select or clear the whole list.
        /// NotifyChekcBox_Check also leaves the list selection alone while it is false.
        /// </summary>
        private bool _IsSelectAllWork = true;
        /// <summary>
        /// Items whose thumbnail could not be made. They are taken out of the list in one pass
        /// after all thumbnails finish.
        /// </summary>
        private MediaImportCollection<ImportItem> _upsupportMediaItemList = new MediaImportCollection<ImportItem>();
        private IntPtr _D3DSurfacePtr = IntPtr.Zero;

        /// <summary>
        /// Detaches the handler that InitialCoreForOEM attached. OnCloseCore calls it, so the
        /// plug-in stops reacting to add-to-MLE completion once closed.
        /// </summary>
        private void UninitialCoreForOEM()
        {
            AddToMLEFinishedEvent -= new AddToMLEFinishedEventHandler(MediaItemImportPlugin_AddToMLEFinishedEvent);
        }
        private void InitialCoreForOEM()
        {
            AddToMLEFinishedEvent += new AddToMLEFinishedEventHandler(MediaItemImportPlugin_AddToMLEFinishedEvent);
        }

        /// <summary>
        /// Runs when adding imported items to MLE finishes. In auto-exit mode it clicks the panel's
        /// OK button by raising a Click event, the same path a user click takes.
        /// </summary>
        void MediaItemImportPlugin_AddToMLEFinishedEvent()
        {
            if (AutoExitMode)
            {
                this._AddImportItemToMLEPanel.OKButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
            //if it's the customized version, just enable the Done button on the ImortPanel
            if (_ImportingPlugin._CustomizedForFJ)
            {
                _ImportingPlugin.EnableDoneButton();
            }
        }
        //device's name for the default device
        public string DefaultDeviceHint
        {
            get { return _defaultDeviceHint; }
            set { _defaultDeviceHint = value; }
        }
        private string _defaultDeviceHint = null;
        /// <summary>
        /// Constructor of the ImportPlugin
        /// </summary>
        public MediaItemImportPlugin()
        {
            // The user's pictures folder becomes the default import folder. Title, description and
            // thumbnail for this importer come from resources.
            _DefaultImportFolder = EnvironmentHelper.GetMyPictures(); //use pictures as the default search path

            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_MYCOMPUTER");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_MYCOMPUTER");
            _thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromMyComputer.png", System.UriKind.RelativeOrAbsolute));
        }

        public override void ClearCurrentDeviceAndDeviceList()
        {
            MediaItemImportDataModel.ClearCurrentDeviceAndDeviceList();
        }

        /// <summary>
        /// File devices are appended to the list, while InsertDevice puts disc devices at slot 0.
        /// SearchDeviceFromPath and ExploreTreeView_SelectedItemChanged expect a disc device, if
        /// there is one, at index 0.
        /// </summary>
        public void AddDevice(MediaFileDevice fileDevice)
        {
            ImportDeviceDataModel.DeviceList.Add(fileDevice);
        }

        public void InsertDevice(MediaVideoDiscDevice dvdDevice)
        {
            ImportDeviceDataModel.DeviceList.Insert(0,dvdDevice);
        }

        /// <summary>
        /// The ImportDeviceDataModel property of the import plugin
        /// </summary>
        override protected ImportDeviceDataModel ImportDeviceDataModel
        {
            // Both data-model properties return the same object from the view model, so
            // _MediaItemImportViewModel must be set, as CreateViewModel does, before either one is
            // read.
            get { return _MediaItemImportViewModel.MediaItemImportDataModel; }
        }

        /// <summary>
        /// The MediaItemImportDataModel property of the import plugin
        /// </summary>
        protected MediaItemImportDataModel MediaItemImportDataModel
        {
            get { return _MediaItemImportViewModel.MediaItemImportDataModel; }
        }

        /// <summary>
        /// The ImportDeviceView property of the import plugin
        /// </summary>
        override protected UIElement ImportDeviceView
        {
            get { return _MediaItemImportView; }
        }

        //when the plugin is executed by proxy,don't show the dialog at the end of the importing process
        public bool ExecuteByProxy
        {
            get { return _ExecuteByProxy; }
            set { _ExecuteByProxy = value; }
        }

        /// <summary>
        /// Do the Enumerate of the Item Objects
        /// </summary>
        /// <param name="nSearchSubFolder">
        /// 0 Do not search SubFolder (image files in sub-folder are not displayed)
        /// 1 Search SubFolder (image files in sub-folder are displayed)
        /// </param>
        /// <param name="fileObjectEnumFilter">Filter for EnumObjects.
        /// eFILE_OBJECT_ENUM_CAP_PICTURE
        /// eFILE_OBJECT_ENUM_CAP_VIDEO
        /// eFILE_OBJECT_ENUM_CAP_AUDIO
        /// </param>
        protected void EnumObjects(int nSearchSubFolder, UnifiedDeviceIOLib._EFileObjectEnumFilter fileObjectEnumFilter)
        {
            //mark that a new enumeration is running, so the results left over from a former one are dropped
            _CanAddMediaItemCount++;
            // In file mode, the selected folder and the sub-folder flag decide what is listed on
            // the current device. Any other mode enumerates the current disc device instead.
            if(_MediaItemImportViewModel.DeviceMode == DeviceMode.File)
            {
                GGDeviceIOManager.GetInstance().EnumFileDeviceObjects(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, _FolderPath, nSearchSubFolder, fileObjectEnumFilter);
            }
            else
            {
              //tell the device what kind of media items should be returned. BD or Hybrid BD contain some unique
              //information that can only be read by BD DS.

              bool bAVCHD = false;
              bool bBDMV = false;
              bool bAVCREC = false;
              bool bBDAV = false;

              // Each format flag is true only when its feature status comes back as authorized.
              // With no PASMService all four flags stay false, and the flags are traced before the
              // disc enumeration starts.
              ePASM_FEATURE_STATUS flagValue;
              if (_appService.PASMService != null)
              {
                flagValue = ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_UNAVAILABLE;
                _appService.PASMService.FindFeatureStatus("MD-FORMAT-AVCHD", out flagValue);
                bAVCHD = (flagValue == ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_AUTHORIZED) ? true : false;

                _appService.PASMService.FindFeatureStatus("MD-FORMAT-BDMV", out flagValue);
                bBDMV = (flagValue == ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_AUTHORIZED) ? true : false;

                _appService.PASMService.FindFeatureStatus("MD-FORMAT-AVCREC", out flagValue);
                bAVCREC = (flagValue == ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_AUTHORIZED) ? true : false;

                _appService.PASMService.FindFeatureStatus("MD-FORMAT-BDAV", out flagValue);
                bBDAV = (flagValue == ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_AUTHORIZED) ? true : false;

              }

              string message = String.Format("AVCHD={0}, BDMV={1}, AVCREC={2}, BDAV={3}", bAVCHD, bBDMV, bAVCREC, bBDAV);
              Trace.WriteLine(message, "[MediaImporter][MediaItemImportPlugin][EnumObjects]");

              GGDeviceIOManager.GetInstance().EnumDVDDeviceObjects(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice,bAVCHD, bBDMV, bAVCREC, bBDAV);
            }
        }

        /// <summary>
        /// When the device is unplugged from the computer, then remove from the DeviceList of the plugin; besides ,  choose the other device as the current device
        /// </summary>
        /// <param name="device">The device which need to be unplugged</param>
        //called by DeviceRemoved function
        protected void DeviceRemoveBehavior(MediaDevice device)
        {
            // Before the current device is removed while others remain, the combo box moves to
            // another entry: index 1 when the removed device is first, otherwise index 0. For
            // example, removing the first of three devices selects the second, which becomes index
            // 0 after the removal.
            if (ImportDeviceDataModel.DeviceList.Contains(device))
            {
                if (ImportDeviceDataModel.CurrentMediaDevice == device && ImportDeviceDataModel.DeviceList.Count > 1 && _MediaItemImportView != null)
                {
                    if (ImportDeviceDataModel.DeviceList.IndexOf(device) == 0)
                    {
                        _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 1;
                    }
                    else
                    {
                        _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                    }

                }
                ImportDeviceDataModel.DeviceList.Remove(device);
            }

        }

        protected void ShowDVDUI(bool bShow)
        {
            // Collapsed rather than Hidden, so the disc settings take no layout space in file
            // mode.
            _MediaItemImportView.DVDSettingSP.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
        }

        protected void CloseBusyCursorAndFocusEvent()
        {
            // Closes the busy cursor that was shown when enumeration started, then moves focus to
            // the event combo box. The focus step is skipped once the view has been dropped.
            _appService.BusyCursor.Close();
            if (_MediaItemImportView != null)
            {
                _MediaItemImportView.NewEventPanel.FocusOnEventComboBox();
            }
        }

        /// <summary>
        /// When the frame is loaded , initiate the important settings of the import item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _MediaItemImportView_Loaded(object sender, RoutedEventArgs e)
        {
            // The _Loaded flag and the removal of this handler make the wiring below run once per
            // view. OnCleanup clears _Loaded and undoes the same subscriptions.
            if (_Loaded)
                return;
            if (_MediaItemImportView == null)
                return;

            _Loaded = true;
            _MediaItemImportView.Loaded -= _MediaItemImportView_Loaded;

            // Skip-old (incremental) mode starts on at every load. SkipOldCheckBox_CheckChanged
            // changes it later.
            IncrementalImportHelper.IsIncrementalImport = true;

            //because the the F1 has been disabled when a modal dialog (the precess bar) is shown, we monitor the preview mouse key instead.
            //if the "F1" key is pressed then show the help info.
            Application.Current.MainWindow.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
            //Install the view event handler.
            SetEventView();
            //Install databindings about UI elements
            ReLayoutView();

            // The combo boxes and the list box are bound to the data model's collections, so the
            // enumeration callbacks only need to fill those collections.
            _MediaItemImportView.SubTitleComboBox.ItemsSource = MediaItemImportDataModel.SubTitleList;
            _MediaItemImportView.LanguageComboBox.ItemsSource = MediaItemImportDataModel.LanguageList;

            _MediaItemImportView.SelectItemPanel.MediaListBox.ItemsSource = ImportDeviceDataModel.MediaItemCollection;
            InstallNewEventPanelSetting(_MediaItemImportView.NewEventPanel);
            
            _MediaItemImportView.NewEventPanel.AutoCreateDateCheckBox.IsChecked = true;

            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.Checked += new RoutedEventHandler(SelectAllCheckBox_Checked);
            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.Unchecked += new RoutedEventHandler(SelectAllCheckBox_Checked);
            _MediaItemImportView.SelectItemPanel.ResizeSlider.Value = 150;

            _MediaItemImportView.ImportControlPanel.ImportButton.Click += new RoutedEventHandler(ImportButton_Click);
            _MediaItemImportView.ImportControlPanel.ExitButton.Click += new RoutedEventHandler(ExitButton_Click);
            _MediaItemImportView.ImportControlPanel.SkipOldCheckBox.Checked += new RoutedEventHandler(SkipOldCheckBox_CheckChanged);
            _MediaItemImportView.ImportControlPanel.SkipOldCheckBox.Unchecked += new RoutedEventHandler(SkipOldCheckBox_CheckChanged);

            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged += new SelectionChangedEventHandler(MediaListBox_GroupLBSelectionChanged);
            _MediaItemImportView.ExploreTreeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(ExploreTreeView_SelectedItemChanged);

            _appService.BusyCursor.Close();
            InstallDeviceChangeSetting();
            // The handlers for enumeration, failure, play-end and D3D notices hand their view work
            // to Application.Current.Dispatcher. The disc thumbnail-ready handler works on the
            // list directly.
            GGDeviceIOManager.GetInstance().EnumMediaItemNotify += new EnumMediaItemEventHandler(MediaItemImportPlugin_EnumMediaItemNotify);
            GGDeviceIOManager.GetInstance().EnumMediaItemCompleted += new VoidDelegate(MediaItemImportPlugin_EnumMediaItemCompleted);
            GGDeviceIOManager.GetInstance().EnumDVDItemNotify += new EnumDVDItemEventHandler(MediaItemImportPlugin_EnumDVDItemNotify);
            GGDeviceIOManager.GetInstance().EnumDVDItemCompleted += new EnumDVDItemCompletedEventHandler(MediaItemImportPlugin_EnumDVDItemCompleted);
            GGDeviceIOManager.GetInstance().EnumDVDFailed += new VoidOneDelegate(MediaItemImportPlugin_EnumDVDFailed);
            GGDeviceIOManager.GetInstance().GetDVDThumbnailReadyNotify += new GetDVDThumbnailReadyEventHandler(MediaItemImportPlugin_GetDVDThumbnailReadyNotify);
            GGDeviceIOManager.GetInstance().PlayEndNotify += new VoidDelegate(PlayEndNotify);


            GGDeviceIOManager.GetInstance().D3DNotify += new D3DNotifyEventHandler(MediaItemImportPlugin_D3DNotify);

            InstallDeviceNotify();
            InstallPluginMiscSetting();
            OEMInstallPluginMiscSetting();

            // PlayHandle and NotifyChekcBox are type names here, so these are static events shared
            // by every play handle and title check box. OnCleanup removes the same handlers.
            PlayHandle.ButtonClick += new PlayHandleEventHandler(PlayHandle_ButtonClick);
            PlayHandle.MouseOver += new PlayHandleEventHandler(PlayHandle_MouseOver);

            NotifyChekcBox.Check += new CheckBoxCheckEventHandler(NotifyChekcBox_Check);

            _MediaItemImportView.ExploreTreeView.DefaultFolder = _defaultImportFolderPath;
        }

        void MediaListBox_GroupLBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          // Keeps the import button and the select-all check box in step with the list selection.
          // Each time this handler changes the box, it first sets _IsSelectAllWork to false so
          // SelectAllCheckBox_Checked ignores the change.
          int numItemsInMediaList = _MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems.Count;

            SetImportButtonStatus();

            //in the DVD device mode, Batch Setttings of Title Properties is done
            if (_MediaItemImportViewModel.DeviceMode == DeviceMode.DVD && _DVDType == DVDType.DVD)
            {
                // For DVD-Video each group is a title. A title whose chapters are only partly
                // selected has its title check cleared, and _IsSelectAllWork stays false meanwhile
                // so NotifyChekcBox_Check does not clear the chapters' list selection in turn.
                _IsSelectAllWork = false;

              int groupCount = _MediaItemImportView.SelectItemPanel.MediaListBox.GroupCount;

              for (int index = 0; index < groupCount; index++)
              {
                InnerListBox innerListBox = _MediaItemImportView.SelectItemPanel.MediaListBox.GetInnerListBox(index);
                if (innerListBox == null)
                  continue;
                //some chapters has been selected but not all, so set this title unselected
                if(innerListBox.SelectedItems.Count != innerListBox.Items.Count) 
                    ImportDVDHelper.GetInstance().SelectTitle(index, false);
              }
              _IsSelectAllWork = true;
              return;
            }

            //the DVD device mode of the BD device mode
            int numItemsDisplayed = _MediaItemImportView.SelectItemPanel.MediaListBox.Items.Count;

            // Both Blu-ray-style disc mode and file mode reach this point. Here the select-all box
            // is compared with the selection count.
            bool allItemsSelected =
              _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked == true ? true : false;

            //when set the DVD device skip old own items ,   the UI will not show the items has been imported ,so should 
            // modify the detection code 
            if (IncrementalImportHelper.IsIncrementalImport)
            {
              // Already-imported items do not count as selectable in skip-old mode. Example: with
              // 10 listed and 3 already imported, 7 count as displayed. Selecting all 7 checks the
              // box, and 6 selected while the box is checked unchecks it.
              numItemsDisplayed -= _HasImportedItemCount;
              if (numItemsInMediaList != numItemsDisplayed)
              {
                if (allItemsSelected)
                {
                  _IsSelectAllWork = false;
                  _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
                }
              }
              if (numItemsInMediaList == numItemsDisplayed && !allItemsSelected)
              {
                // When nothing is selectable, for example when every item was already imported,
                // the box is not checked.
                if (numItemsInMediaList == 0)
                {
                  return;
                }
                _IsSelectAllWork = false;
                _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true;
              }
            }
            else
            {
              if (numItemsInMediaList != numItemsDisplayed)
              {
                if (allItemsSelected)
                {
                  _IsSelectAllWork = false;
                  _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
                }
              }

              // Without skip-old mode an empty selection only unchecks the box and never checks
              // it.
              if(numItemsInMediaList == 0) {return;}

              if (numItemsInMediaList == numItemsDisplayed && !allItemsSelected)
              {
                _IsSelectAllWork = false;
                _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true; 
              }
            }
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Handles both Checked and Unchecked. A false guard means the change came from code,
            // so the guard is reset and nothing else happens.
            if (!_IsSelectAllWork)
            {
                _IsSelectAllWork = true;
                return;
            }

            bool bIsChecked = _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked == true ? true : false;
            // The guard stays false while the selection changes, so selection-change and title
            // check-box handlers raised meanwhile neither flip the box back nor change the chapter
            // selection.
            _IsSelectAllWork = false;
            
            //in the DVD device mode ,Batch Setttings of Title Properties is done
            if (_MediaItemImportViewModel.DeviceMode == DeviceMode.DVD && _DVDType == DVDType.DVD)
            {
                // For DVD-Video, every title check is set or cleared in the title helper as well
                // as in the list selection.
                ImportDVDHelper.GetInstance().SelectedAllTitles(bIsChecked);
            }

            if (bIsChecked)
            {
                _MediaItemImportView.SelectItemPanel.MediaListBox.SelectAll();
            }
            else
            {
                _MediaItemImportView.SelectItemPanel.MediaListBox.ClearSelectedItems();
            }

            _IsSelectAllWork = true;
        }

        /// <summary>
        /// When the SkipOldCheckBox is selected , then show the ImportIcon for the item which hasn't been imported
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SkipOldCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Turning skip-old on shows the imported marker on every item and drops
            // already-imported items from the selection. Turning it off hides the markers and
            // selects every item again, but only if select-all is checked.
            bool IsChecked = _MediaItemImportView.ImportControlPanel.SkipOldCheckBox.IsChecked == true ? true : false;

            IncrementalImportHelper.IsIncrementalImport = IsChecked;

            //Show or hide the import icons
            foreach (ImportItem item in ImportDeviceDataModel.MediaItemList)
            {
                item.ImportOpacity = IsChecked ? DISPLAY_ITEM_OPACITY : HIDDEN_ITEM_OPACITY;
            }
            if (IsChecked) //deselect the items which has been imported
            {
                _MediaItemImportView.SelectItemPanel.MediaListBox.RemoveOldSelectedItems();
            }
            else //select all the items
            {
                if (_MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked == true)
                {
                    _MediaItemImportView.SelectItemPanel.MediaListBox.SelectAll();
                }
            }
        }

        void MediaItemImportPlugin_EnumMediaItemNotify(ImportFileItem mediaItem, bool bFirst, int nProgress)
        {
          // The three callback values are packed into an object array because they reach
          // EnumMediaItemNotify2 through a single-parameter dispatcher delegate at Send priority.
          object[] parameters = new object[] { mediaItem, bFirst, nProgress };

          Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MoreParameterDelegate(EnumMediaItemNotify2), parameters);
        }

        private object EnumMediaItemNotify2(object[] objectArray)
        {
          ImportFileItem mediaItem = objectArray[0] as ImportFileItem;
          bool bFirst = (bool)objectArray[1];

          // bFirst marks the first item of a new enumeration. The counters reset and the list is
          // emptied with the progress bar at 0. The pending-enumeration counter also returns to 0,
          // so this run's items are accepted.
          if (bFirst)
          {
            _curGetThumbnailMediaItemCount = 0;
            _enumMediaItemCount = 0;
            _HasImportedItemCount = 0;
            _CanAddMediaItemCount = 0;
            PluginClearMediaItemList(0);
          }

          //the cancel button has been clicked , don't  add mediaitem to the listbox
          if (_CanAddMediaItemCount != 0 || _MediaItemImportView == null)
          {
            // A rejected item's memory is released at once, since the item never enters the list.
            mediaItem.ItemClearMemory();
            mediaItem=null;
            return null;
          }

          if (_MediaItemImportView != null)
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Hidden;
            }

            // Each item is checked against the media library by size and last-write time. A match
            // raises _HasImportedItemCount and sets HasBeenImported, and the marker is visible
            // only in skip-old mode.
            bool isImported = IsImportedItem(mediaItem);

            if (isImported) 
                _HasImportedItemCount++;

            mediaItem.HasBeenImported = isImported;
            mediaItem.ImportOpacity = IncrementalImportHelper.IsIncrementalImport ? DISPLAY_ITEM_OPACITY : HIDDEN_ITEM_OPACITY;

            // The insertion index keeps MediaItemList sorted by path without extension, so items
            // may arrive in any order and are still shown sorted.
            int index = SortMediaItem(mediaItem);

            // Change notices are switched off for the insert. The list is refreshed by hand when
            // it reaches 100 items and again in EnumMediaItemCompleted2, so a first batch appears
            // before the final refresh.
            ImportDeviceDataModel.MediaItemList.DisableNotify = true;

            if (ImportDeviceDataModel.MediaItemList.Count == 100)
            {
                ImportDeviceDataModel.MediaItemList.Refresh();
            }

            Trace.WriteLine(String.Format("add GetThumbnailCompletedEventHandler event, item is {0}", mediaItem.FileName));
            mediaItem.GetThumbnailCompletedEventHandler += new ImportItem.GetThumbnailCompletedEvent(mediaItem_GetThumbnailCompletedEventHandler);

            //call this function after GetThumbnailCompletedEventHandler event added
            mediaItem.InitImageSource();

            ImportDeviceDataModel.MediaItemList.Insert(index, mediaItem);

            // At 100 percent, the current list size becomes the number of thumbnails that
            // mediaItem_GetThumbnailCompletedEventHandler waits for.
            int nProgress = (int)objectArray[2];
            if (nProgress == 100)
                _enumMediaItemCount = ImportDeviceDataModel.MediaItemList.Count;
            mediaItem = null;
            return null;
        }

        /// <summary>
        /// Each item detaches this handler after its one thumbnail report, so counting calls counts
        /// items. Failed items are collected as unsupported. When the count reaches
        /// _enumMediaItemCount, a dispatcher task warns once, removes those items, closes the busy
        /// cursor and raises GetAllMediaItemThumbnailCompletedEvent.
        /// </summary>
        void mediaItem_GetThumbnailCompletedEventHandler(ImportItem item, bool isSuccess)
        {
            if (item is ImportFileItem)
            {
                Trace.WriteLine(String.Format("delete GetThumbnailCompletedEventHandler event, item is {0}", (item as ImportFileItem).FileName));
            }
            item.GetThumbnailCompletedEventHandler -= new ImportItem.GetThumbnailCompletedEvent(mediaItem_GetThumbnailCompletedEventHandler);
            _curGetThumbnailMediaItemCount++;

            if (item != null && isSuccess == false)
            {
                _upsupportMediaItemList.Add(item);
            }
            
            if (_enumMediaItemCount == _curGetThumbnailMediaItemCount)
            {
              //we seem to have been starved, so let's just put a delegate into the queue
              Application.Current.Dispatcher.BeginInvoke(
                (Create.AuthoringCore.TDelegate0)(() =>
              {
                // One message covers all unsupported items. The collection is cleared afterwards,
                // so the next enumeration starts without them.
                if (_upsupportMediaItemList.Count > 0)
                {
                  _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_UPSUPPORTFILES_FILTER"));
                }
                for (int i = 0; i < _upsupportMediaItemList.Count; i++)
                {
                  ImportItem unsupportedItem = _upsupportMediaItemList[i];

                  if (this.ImportDeviceDataModel.MediaItemList.Contains(unsupportedItem))
                  {
                    this.ImportDeviceDataModel.MediaItemList.Remove(unsupportedItem);
                  }
                }

                _upsupportMediaItemList.Clear();

                CloseBusyCursorAndFocusEvent();

                // When there's an imported device attached, the import should be started automaticly
                if (m_GetAllMediaItemThumbnailCompletedEventHandler != null) 
                    m_GetAllMediaItemThumbnailCompletedEventHandler();
              }), null);
            }
        }
        /// <summary>
        /// Find and set the right index for then items, when the items were enumerated
        /// </summary>
        /// <param name="mediaItem">The new item</param>
        /// <returns>Return the location where should the new item be inserted.</returns>
        int SortMediaItem(ImportFileItem mediaItem)
        {
            int count = ImportDeviceDataModel.MediaItemList.Count;
            if (count == 0)
                return 0;

            return FindItemIndex(mediaItem, 0, count - 1);
        }

        /// <summary>
        /// Binary search for the insert position within the sorted range nLeft..nRight. Example
        /// with list a, c, e and new item d: d is not after e, but is after a, and the range is
        /// wider than two. The middle item c is smaller, so the search goes on in 2..2, where d is
        /// not after e, and index 2 is returned, giving a, c, d, e.
        /// </summary>
        int FindItemIndex(ImportFileItem mediaItem, int nLeft, int nRight)
        {
            if (CompareMediaItem(mediaItem, ImportDeviceDataModel.MediaItemList[nRight] as ImportFileItem) > 0)
            {
                return nRight + 1;
            }
            if (nLeft == nRight)
                return nRight;
            // "< 1" means not greater, so an item equal to the left end goes in front of it. An
            // equal item at the right end also ends up in front: inserting b into a, b returns 1.
            if (CompareMediaItem(mediaItem, ImportDeviceDataModel.MediaItemList[nLeft] as ImportFileItem) < 1)
            {
                return nLeft;
            }
            if (nRight - nLeft == 1)
                return nRight;

            // A tie at the middle searches the left half, which keeps new items in front of equal
            // ones.
            int middle = (nLeft + nRight) / 2;
            int nCompare = CompareMediaItem(mediaItem, ImportDeviceDataModel.MediaItemList[middle] as ImportFileItem);
            if (nCompare > 0)
            {
                return FindItemIndex(mediaItem, middle + 1, nRight);
            }
            else if (nCompare <= 0)
            {
                return FindItemIndex(mediaItem, nLeft, middle - 1);
            }
            else
            {
                return middle;
            }
        }

        /// <summary>
        /// Cuts everything from the last period in the whole string, so C:\Pics\IMG_1.JPG becomes
        /// C:\Pics\IMG_1. A null path stays null, and a string without a period is returned as is.
        /// </summary>
        string RemoveExtension(string strPath)
        {
            if (strPath == null)
                return null;

            int lastperiod = strPath.LastIndexOf('.');
            if (lastperiod == -1)
                return strPath;

            return strPath.Substring(0, lastperiod);

        }
        /// <summary>
        /// Compare the two items by FilePath property
        /// </summary>
        /// <param name="mediaItem1">The first item to compare</param>
        /// <param name="mediaItem2">The second item to compare</param>
        /// <returns></returns>
        int CompareMediaItem(ImportFileItem mediaItem1, ImportFileItem mediaItem2)
        {
            // Case-insensitive comparison of the paths without extension, so IMG_1.JPG and
            // img_1.mov compare equal and end up next to each other.
            string path1 = RemoveExtension(mediaItem1.FilePath);
            string path2 = RemoveExtension(mediaItem2.FilePath);
            return string.Compare(path1, path2, true);
        }

        /// <summary>
        /// Asks the media library how many stored items match this item's size and detailed
        /// last-write time. Any count above 0 means already imported, and a null item counts as not
        /// imported.
        /// </summary>
        private bool IsImportedItem(IIncrementalImport mediaItem)
        {
            if (mediaItem == null)
                return false;

            long lSize = mediaItem.FileSize; 
            
            string strFileModifyDate = Win32API.GetDetailedSystemTime(mediaItem.FileLastWriteTime);
            int duplicatedMediaCount = _appService.MediaLibrary.IsMediaItemDuplicated(null, ref lSize, strFileModifyDate);
            bool hasImported = duplicatedMediaCount > 0;

            return hasImported;
        }



        /// <summary>
        /// Builds a throw-away media item, of type Video for video files and type 0 otherwise. It
        /// fills in the size and modification date, then lets the library decide whether the item
        /// duplicates a stored one.
        /// </summary>
        private bool IsImportedItem(IIncrementalImport mediaItem, UnifiedDeviceIOLib._EFileMediaType mediaType)
        {
            if (mediaItem == null)
                return false;

            MediaType type = 0;
            if (mediaType == UnifiedDeviceIOLib._EFileMediaType.eFILE_MEDIA_TYPE_VIDEO)
            {
                type = MediaType.Video;
            }
            IMediaItem aMIT = _appService.MediaLibrary.CreateMediaItem(type);
            aMIT.FileSize = mediaItem.FileSize;
            string strFileModifyDate = Win32API.GetDetailedSystemTime(mediaItem.FileLastWriteTime);
            aMIT.SetItemInfo("ModificationDate", strFileModifyDate);
            bool hasImported = _appService.MediaLibrary.IsMediaItemDuplicated(aMIT);
            return hasImported;
        }


        void MediaItemImportPlugin_EnumMediaItemCompleted()
        {
            // Background ranks below the Send priority used for item notices, so item inserts
            // already queued run before this completion step.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new VoidDelegate(EnumMediaItemCompleted2));
        }

        void EnumMediaItemCompleted2()
        {
            ImportDeviceDataModel.MediaItemList.Refresh();
            if (_MediaItemImportView == null)
            {
                CloseBusyCursorAndFocusEvent();
                return;
            }
            _MediaItemImportView.NewEventPanel.Mode |= NewEventPanelMode.AutoCreateDate;
            // With items present, the box is checked silently and all items are selected directly.
            // With no items, no first-item notice reset the pending counter, so the counter is
            // lowered here and the empty-folder text is shown.
            if (ImportDeviceDataModel.MediaItemList.Count > 0)
            {
                _IsSelectAllWork = false;
                _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true;
                _MediaItemImportView.SelectItemPanel.MediaListBox.SelectAll();
                _MediaItemImportView.SelectItemPanel.EnableControl(true);
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Hidden;
                EnumCompletedAction();
            }
            else
            {
                CloseBusyCursorAndFocusEvent();
                _CanAddMediaItemCount--;
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
                EnumCompletedAction();
            }      
        }


        void MediaItemImportPlugin_EnumDVDItemCompleted(UnifiedDeviceIOLib._EDVDDevDiscFormat discFormat, List<ImportDVDItem> dvdTitleList, List<ImportDVDItem> dvdChapterList, List<string> subtitleList, List<string> languageList)
        {
          object[] parameters = new object[] { discFormat, dvdTitleList, dvdChapterList, subtitleList, languageList };

          // Titles, chapters, subtitles and languages travel to EnumDVDItemCompleted2 in one
          // object array at Input priority.
          Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(EnumDVDItemCompleted2), parameters);
    
        }

        private object EnumDVDItemCompleted2(object[] objectArray)
        {
          UnifiedDeviceIOLib._EDVDDevDiscFormat discFormat = (UnifiedDeviceIOLib._EDVDDevDiscFormat)objectArray[0];
          List<ImportDVDItem> dvdTitleList = objectArray[1] as List<ImportDVDItem>;
          List<ImportDVDItem> dvdChapterList = objectArray[2] as List<ImportDVDItem>;
          List<string> subtitleList = objectArray[3] as List<string>;
          List<string> languageList = objectArray[4] as List<string>;

          // The empty text is shown first and hidden again only when chapters are added below.
          if (_MediaItemImportView != null)
            _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;

          //when the cancel button has been clicked , don't show the data in enum
            if (_MediaItemImportView != null && _CanAddMediaItemCount == 0)
            {

                _HasImportedItemCount = 0;        // reset the counter, so we can have update the count value properly.
                _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            ImportDVDHelper.GetInstance().ClearTitleCheckBox();

                // The progress bar shows 100 while the list is emptied and refilled from the disc
                // results.
                PluginClearMediaItemList(100);          
                //set the DVD type
                if (discFormat == UnifiedDeviceIOLib._EDVDDevDiscFormat.eDVD_DEV_DISC_FORMAT_HD_DVD_UDF ||
                    discFormat == UnifiedDeviceIOLib._EDVDDevDiscFormat.eDVD_DEV_DISC_FORMAT_BDMV ||
                    discFormat == UnifiedDeviceIOLib._EDVDDevDiscFormat.eDVD_DEV_DISC_FORMAT_BDAV ||
                    discFormat == UnifiedDeviceIOLib._EDVDDevDiscFormat.eDVD_DEV_DISC_FORMAT_HD_DVD_VIDEO ||
                    discFormat == UnifiedDeviceIOLib._EDVDDevDiscFormat.eDVD_DEV_DISC_FORMAT_HD_DVD_STD)
                {
                // HD DVD and Blu-ray formats offer the skip-old option and automatic event dates.
                // Other formats hide skip-old and turn the automatic date flag off.
                _MediaItemImportView.ImportControlPanel.SkipOldStackPanel.Visibility = Visibility.Visible;
                _MediaItemImportView.NewEventPanel.Mode |= NewEventPanelMode.AutoCreateDate;
                }
                else
                {
                _MediaItemImportView.ImportControlPanel.SkipOldStackPanel.Visibility = Visibility.Hidden;
                _MediaItemImportView.NewEventPanel.Mode &= ~NewEventPanelMode.AutoCreateDate;
                }


                // DVD-Video discs group chapters under their title, with the title template and
                // the disc settings panel. Every other format lists items ungrouped, with the
                // panel collapsed.
                if (discFormat == UnifiedDeviceIOLib._EDVDDevDiscFormat.eDVD_DEV_DISC_FORMAT_DVD_VIDEO ||
                    discFormat == UnifiedDeviceIOLib._EDVDDevDiscFormat.eDVD_DEV_DISC_FORMAT_DVD_STD)
                {
                    _DVDType = DVDType.DVD;
                    // The title helper gets one check entry per title, and chapters are grouped by
                    // their TitleString.
                    ImportDVDHelper.GetInstance().SetupCheckList(dvdTitleList.Count);
                    //means the device is DVD
                    _MediaItemImportView.SelectItemPanel.MediaListBox.GroupProperty = "TitleString";
                    _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLableTemplate = _MediaItemImportView.Resources["DVDTitleTemplate"] as DataTemplate;
                    ShowDVDUI(true);
                }
                else
                {
                    _DVDType = DVDType.BD;
                    _MediaItemImportView.SelectItemPanel.MediaListBox.GroupProperty = string.Empty;
                    _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLableTemplate = null;
                    ShowDVDUI(false);
                    
                }

                foreach (ImportDVDItem titleItem in dvdTitleList)
                {
                    MediaItemImportDataModel.TitleList.Add(titleItem);
                }

                // Chapters keep the order the device gave and are not sorted. Each one is checked
                // for a prior import in the same way as file items.
                foreach (ImportDVDItem dvdItem in dvdChapterList)
                {
                    bool isImported = IsImportedItem(dvdItem as IIncrementalImport);

                    if (isImported) _HasImportedItemCount++;

                    dvdItem.HasBeenImported = isImported;
                    dvdItem.ImportOpacity = IncrementalImportHelper.IsIncrementalImport ? DISPLAY_ITEM_OPACITY : HIDDEN_ITEM_OPACITY;

                    ImportDeviceDataModel.MediaItemList.Add(dvdItem);
                }
                if (ImportDeviceDataModel.MediaItemList.Count > 0)
                {
                    _MediaItemImportView.NoFilesTB.Visibility = Visibility.Hidden;
                }
                foreach (string subtitle in subtitleList)
                {
                    MediaItemImportDataModel.SubTitleList.Add(subtitle);
                }
                // With more than one entry, the second subtitle is preselected; otherwise the
                // first is. For example, two subtitles give index 1. Languages follow the same
                // rule below.
                _MediaItemImportView.SubTitleComboBox.SelectedIndex = subtitleList.Count > 1 ? 1 : 0;

                foreach (string language in languageList)
                {
                    MediaItemImportDataModel.LanguageList.Add(language);
                }
                _MediaItemImportView.LanguageComboBox.SelectedIndex = languageList.Count > 1 ? 1 : 0;

                // This sets the box without lowering _IsSelectAllWork, so
                // SelectAllCheckBox_Checked runs and selects every item, after the unchecking
                // above cleared the selection.
                _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true;
                _MediaItemImportView.SelectItemPanel.EnableControl(true);

            }
            // The busy cursor is closed and the passed lists are emptied even when the results
            // were dropped.
            CloseBusyCursorAndFocusEvent();
            dvdTitleList.Clear();
            dvdTitleList = null;
            dvdChapterList.Clear();
            dvdChapterList = null;
            subtitleList.Clear();
            subtitleList = null;
            languageList.Clear();
            languageList = null;
            EnumCompletedAction();
            return null;
        }

        void MediaItemImportPlugin_EnumDVDItemNotify(int nProgress)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(EnumDVDItemNotify2), nProgress);
        }

        void EnumDVDItemNotify2(object o)
        {
            int nProgress = (int)o;
            if (_MediaItemImportView != null)
            {
                _MediaItemImportView.ImportControlPanel.EnumProgress.Value = nProgress;
            }
            // At 100 percent one started enumeration is acknowledged. Example: two disc
            // enumerations started leave the counter at 2. The first 100 percent lowers it to 1,
            // so that run's results are dropped. The second lowers it to 0, so the latest results
            // are shown.
            if (nProgress == 100)
            {
                if (_CanAddMediaItemCount == 1)
                {
                    _CanAddMediaItemCount = 0;
                }
                else
                {
                    _CanAddMediaItemCount--;
                }
            }

        }

        void MediaItemImportPlugin_EnumDVDFailed(object o)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(EnumDVDFailed2), o);
        }

        void EnumDVDFailed2(object o)
        {
            // A failed disc enumeration is acknowledged like a finished one, and the empty text
            // and a zero progress bar are shown. A message appears only when the disc reports a
            // protection type other than not protected.
            CloseBusyCursorAndFocusEvent();
            _CanAddMediaItemCount--;
            if (_MediaItemImportView != null)
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
                _MediaItemImportView.ImportControlPanel.EnumProgress.Value = 0;
            }
            UnifiedDeviceIOLib._EDVDDevProtectionType type = (UnifiedDeviceIOLib._EDVDDevProtectionType)o;
            if (type != UnifiedDeviceIOLib._EDVDDevProtectionType.eDVD_DEV_DISC_PROTECTION_NOT_PROTECTED)
            {
                _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ENUM_DVD_FAILED"));
            }
        }

        void MediaItemImportPlugin_GetDVDThumbnailReadyNotify(UnifiedDeviceIOLib.DVDObject dvdObject)
        {
            if (_MediaItemImportView == null)
                return;

            // Finds the first listed disc item for the given disc object and asks it to build and
            // announce its image. Other items are left alone.
            foreach (ImportItem item in ImportDeviceDataModel.MediaItemList)
            {
                if (item is ImportDVDItem && (item as ImportDVDItem).DVDObject == dvdObject)
                {
                    ((ImportDVDItem)item).CreateAndNotifyImageChanged(true);
                    break;
                }
            }           
        }

        void ExploreTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // RefreshBehavior and DeviceRemoved2 also call this with null arguments, since only
            // the tree's selected path is read.
            if (_MediaItemImportView.ExploreTreeView.SelectedPath == null)
                return;

            Trace.WriteLine(_MediaItemImportView.ExploreTreeView.SelectedPath);

            // Playback stops and the previous enumeration is waited out before the list is
            // cleared, so an old run does not keep feeding the emptied list.
            StopPlay();

            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            _MediaItemImportView.SelectItemPanel.EnableControl(false);
            _MediaItemImportView.SelectItemPanel.MediaListBox.SetScrollOffset(0);
            _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            ImportDVDHelper.GetInstance().ClearTitleCheckBox();
            ShowDVDUI(false);

            WaitStopEnumingObject();
          
            PluginClearMediaItemList(0);
            if (ImportDeviceDataModel.DeviceList.Count == 0)
            {
                return;
            }
            // The short form of the selected path is kept and used for disc detection, the device
            // search and enumeration.
            _FolderPath = UnicodeHelper.GetShortPath(_MediaItemImportView.ExploreTreeView.SelectedPath);

            // set the device mode: the DVD device when the path is a valid DVD path, otherwise the file device.
            int deviceIndex = -1;
            if (ImportDeviceDataModel.DeviceList[0] is MediaVideoDiscDevice) // check the current folderPath is the root 1st.
            {
                //update the device's property.It's better to do it when the device was connected
                GGDeviceIOManager.GetInstance().UnInitSpecificDevice(ImportDeviceDataModel.DeviceList[0]);
              
              // If the path is a valid disc path, the disc device at index 0 becomes current in
              // DVD mode and stores the path for later comparison in DeviceRemoved2.
              bool isDVD = GGDeviceIOManager.GetInstance().IsValidDVDPath(ImportDeviceDataModel.DeviceList[0].DeviceIODevice, _FolderPath);
              if (isDVD)
              {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Hidden;
                _MediaItemImportViewModel.DeviceMode = DeviceMode.DVD;
                ShowDVDUI(true);
                deviceIndex = 0;

                GGDeviceIOManager.GetInstance().SetDVDPath(ImportDeviceDataModel.DeviceList[0].DeviceIODevice, _FolderPath);
                (ImportDeviceDataModel.DeviceList[deviceIndex] as MediaVideoDiscDevice).DVDPath = _FolderPath;
              }

            }

            // Otherwise file mode is used with the matching device. With no usable device the
            // method returns before the busy cursor is shown.
            if(deviceIndex !=0)
            {
                _MediaItemImportView.ImportControlPanel.SkipOldStackPanel.Visibility = Visibility.Visible;
                _MediaItemImportView.SelectItemPanel.MediaListBox.GroupProperty = string.Empty;
                _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLableTemplate = _MediaItemImportView.Resources["groupingHeaderTemplate"] as DataTemplate;
                deviceIndex = SearchDeviceFromPath(_FolderPath);
                if (deviceIndex == -1)
                {
                    return;
                }

                _MediaItemImportViewModel.DeviceMode = DeviceMode.File;

            }

            // The enumeration callbacks close this busy cursor through
            // CloseBusyCursorAndFocusEvent.
            _appService.BusyCursor.Show();
            Trace.WriteLine("BusyCursor Show","[MediaImporter][MediaItemImporter]");
            //set the current device
            ImportDeviceDataModel.CurrentMediaDevice = ImportDeviceDataModel.DeviceList[deviceIndex];

            EnumObjects(_IsRecursiveSearch);

        }

        /// <summary>
        /// Search the index of the device according to the path, if not valid, return -1.
        /// If the path is wrong, but there is a device can be used, return the index of default device
        /// </summary>
        /// <param name="strPath">Path to search</param>
        /// <returns>The index of the resualt device in MediaItemImportDataModel ,if not valid return -1</returns>
        int SearchDeviceFromPath(string strPath)
        {
            // Validate the path and get device
            string strRootPath = string.Empty;
            // A path whose root cannot be taken, because GetDirectoryRoot throws, returns -1. So
            // does a drive that is not ready.
            try
            {
                strRootPath = System.IO.Directory.GetDirectoryRoot(strPath);
            }
            catch
            {
                return -1; //invalid Path
            }
            DriveInfo driveInfo = new DriveInfo(strRootPath);
            if (!driveInfo.IsReady)
            {
                return -1;
            }

            //Search the device
            int deviceCount = ImportDeviceDataModel.DeviceList.Count;
            // Example: path D:\Photos has root D:\. With a disc device, a storage device for C:\
            // and a device for D:\, the loop starts at 1 and returns 2 for the D:\ match. Without
            // the D:\ device it returns 1, the storage device.
            int DefaultDevideIndex = 0;
            // The search skips the disc slot at 0 when a disc device is there. A storage device
            // becomes the fallback, and if none matches 0 is returned.
            for (int i = ImportDeviceDataModel.DeviceList[0] is MediaVideoDiscDevice ? 1 : 0; i < deviceCount; i++)
            {
                MediaFileDevice fileDevice = ImportDeviceDataModel.DeviceList[i] as MediaFileDevice;
                if (fileDevice != null)
                {
                    if (fileDevice.RootPath == strRootPath)
                    {
                        return i;
                    }

                    //if the device is local disk, we need to set it as a default device
                    if (fileDevice.DeviceType == UnifiedDeviceIOLib._EDeviceType.eDEVICE_TYPE_STORAGE)
                    {
                        DefaultDevideIndex = i;
                    }
                }
            }

            return DefaultDevideIndex;

        }

        /// <summary>
        /// Detaches itself so it handles a single completion, then passes the first array value to
        /// ImportCompleted_Action on the UI thread.
        /// </summary>
        private object MediaItemImportPlugin_ImportCompleted(object[] objectArray)
        {
            DeviceIOWrapper.GGDeviceIOManager.GetInstance().ImportCompleted -= MediaItemImportPlugin_ImportCompleted;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(ImportCompleted_Action), objectArray[0]);
            objectArray = null;
            return null;
        }

        /// <summary>
        /// Plays the clicked item from the current device. The flag tells the manager whether the
        /// item is a file or a disc item.
        /// </summary>
        void PlayHandle_ButtonClick(PlayHandle playHandle)
        {
            PlayHandleFunction(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, _MediaItemImportViewModel.DeviceMode == DeviceMode.File, playHandle);
        }

        // evet occur when click on chapter select
        void NotifyChekcBox_Check(NotifyChekcBox notifyCheckBox, bool IsChecked)
        {
            // The check box index is the title index. Checking selects that title's chapters while
            // _IsSelectAllWork is true, records the title, and silently checks select-all once
            // every title is checked. Unchecking works the other way and silently unchecks
            // select-all.
            uint titleIndex = (uint)notifyCheckBox.Index;
            if (IsChecked)
            {
                //work when the select all checkBox on the mainView
                if (_IsSelectAllWork)
                {
                    _MediaItemImportView.SelectItemPanel.MediaListBox.SelectedGroupDatas(notifyCheckBox.Index);
                }
                //modify the title selected list
                ImportDVDHelper.GetInstance().SetTitleCheck(notifyCheckBox.Index, true);
                
                if (!_SelectedTitleList.Contains(titleIndex))
                {
                    _SelectedTitleList.Add(titleIndex);
                }
                // all titles are selected  , set the select checkBox on main view
                if (ImportDVDHelper.GetInstance().IsAllTitlesSelected())
                {
                    if (_MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked == false)
                    {
                        _IsSelectAllWork = false;
                        _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true;
                    }
                }
            }
            else
            {
                //work when the select all checkBox on the mainView
                if (_IsSelectAllWork)
                {
                    _MediaItemImportView.SelectItemPanel.MediaListBox.ClearSelectedGroupDatas(notifyCheckBox.Index);
                }
                //  sethe state of this title
                ImportDVDHelper.GetInstance().SetTitleCheck(notifyCheckBox.Index, false);

                // remove from the list
                if (_SelectedTitleList.Contains(titleIndex))
                {
                    _SelectedTitleList.Remove(titleIndex);
                }

                //  Deselect the mainView SelectAll checkBox
                if (_MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked == true)
                {
                    _IsSelectAllWork = false;
                    _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
                }
            }

        }


        void PlayEndNotify()
        {
            // Unlike the other notices, Invoke waits for the UI thread to finish the cleanup
            // before returning to the caller.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new VoidDelegate(PlayEndNotify2));
        }

        /// <summary>
        /// When the importing view exits, the add-to-MLE panel's OK button is clicked if the panel
        /// exists, ending that step the same way as a user click.
        /// </summary>
        void _ImportingPlugin_ExitImportViewEvent()
        {
            if (_AddImportItemToMLEPanel != null)
            {
                this._AddImportItemToMLEPanel.OKButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }
        //---------------------------------------------------------------------------
        #region overwrite functions
        override protected void OnCloseCore()
        {
            UninitialCoreForOEM();
            base.OnCloseCore();
        }

        /// <summary>
        /// File-category device plug-ins are started unless the application service name contains
        /// the name checked below, compared without regard to case.
        /// </summary>
        override protected void InitializeEachDeviceCategory()
        {
            //don't init the file device for the media downloader
            if (_appService.AppServiceName.IndexOf("MediaDownloader", StringComparison.InvariantCultureIgnoreCase) == -1)
                GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(UnifiedDeviceIOLib._EDeviceCategory.eDEVCAT_FILE);
        }

        override protected bool InitializeCore()
        {
            // A new view is created on each initialization, and its Loaded event does the wiring.
            // The pending-enumeration counter starts at 0.
            base.InitializeCore();
            _CanAddMediaItemCount = 0;
            _MediaItemImportView = new MediaItemImportView();
            _MediaItemImportView.Loaded += new RoutedEventHandler(_MediaItemImportView_Loaded);

            InitialCoreForOEM();
            return true;
        }

        /// <summary>
        /// When closing the import page, clean up some events listeners
        /// </summary>
        override protected void OnCleanup()
        {
            // Undoes what _MediaItemImportView_Loaded set up, in the same groups, then drops the
            // view. Enumeration callbacks still queued check the view for null and skip their UI
            // work.
            base.OnCleanup();

            // When canceling the import, stop the playback callback
            StopPlay();
            ImportDVDHelper.GetInstance().ClearTitleCheckBox();
            PluginClearMemory();
            //Remove the F1 Key event handler
            Application.Current.MainWindow.PreviewKeyDown -= new KeyEventHandler(MainWindow_PreviewKeyDown);
            UnReLayoutView();
            _MediaItemImportView.SelectItemPanel.MediaListBox.ItemTemplateSelector = null;
            _MediaItemImportView.SubTitleComboBox.ItemsSource = null;
            _MediaItemImportView.LanguageComboBox.ItemsSource = null;
            _MediaItemImportView.SelectItemPanel.MediaListBox.ItemsSource = null;
            UnInstallNewEventPanelSetting();
            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.Checked -= new RoutedEventHandler(SelectAllCheckBox_Checked);
            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.Unchecked -= new RoutedEventHandler(SelectAllCheckBox_Checked);
            _MediaItemImportView.ImportControlPanel.ImportButton.Click -= new RoutedEventHandler(ImportButton_Click);
            _MediaItemImportView.ImportControlPanel.ExitButton.Click -= new RoutedEventHandler(ExitButton_Click);
            _MediaItemImportView.ImportControlPanel.SkipOldCheckBox.Checked -= new RoutedEventHandler(SkipOldCheckBox_CheckChanged);
            _MediaItemImportView.ImportControlPanel.SkipOldCheckBox.Unchecked -= new RoutedEventHandler(SkipOldCheckBox_CheckChanged);
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged -= new SelectionChangedEventHandler(MediaListBox_GroupLBSelectionChanged);
            _MediaItemImportView.ExploreTreeView.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(ExploreTreeView_SelectedItemChanged);

            UnInstallDeviceChangeSetting();
            GGDeviceIOManager.GetInstance().EnumMediaItemNotify -= MediaItemImportPlugin_EnumMediaItemNotify;
            GGDeviceIOManager.GetInstance().EnumMediaItemCompleted -= MediaItemImportPlugin_EnumMediaItemCompleted;
            GGDeviceIOManager.GetInstance().EnumDVDItemNotify -= MediaItemImportPlugin_EnumDVDItemNotify;
            GGDeviceIOManager.GetInstance().EnumDVDItemCompleted -= MediaItemImportPlugin_EnumDVDItemCompleted;
            GGDeviceIOManager.GetInstance().EnumDVDFailed -= MediaItemImportPlugin_EnumDVDFailed;
            GGDeviceIOManager.GetInstance().GetDVDThumbnailReadyNotify -= MediaItemImportPlugin_GetDVDThumbnailReadyNotify;
            GGDeviceIOManager.GetInstance().PlayEndNotify -= PlayEndNotify;

            GGDeviceIOManager.GetInstance().D3DNotify -= MediaItemImportPlugin_D3DNotify;


            UnInstallDeviceNotify();
            UnInstallPluginMiscSetting();
            OEMUnInstallPluginMiscSetting();

            PlayHandle.ButtonClick -= new PlayHandleEventHandler(PlayHandle_ButtonClick);
            PlayHandle.MouseOver -= new PlayHandleEventHandler(PlayHandle_MouseOver);

            NotifyChekcBox.Check -= new CheckBoxCheckEventHandler(NotifyChekcBox_Check);
            _SelectedTitleList.Clear();
            ClearD3DImage();
            _ImportStart = false;
            _MediaItemImportView.DirectoryGrid.Children.Remove(_MediaItemImportView.ExploreTreeView); //fodler tree view may been lost
            _MediaItemImportView = null;
            _ImportingPlugin = null;
            _Loaded = false;

            // Removes the first tray entry whose media id is -1. The loop stops right after the
            // removal, so the collection is not enumerated further once it has changed.
            foreach (IMediaBase work in _appService.WorkspaceController.MediaTrayItemCollection)
            {
                if (work is IMediaItem && (work as IMediaItem).MediaId == -1)
                {
                    _appService.WorkspaceController.MediaTrayItemCollection.Remove(work);
                    break;
                }
            }
            ImportHelper.ForceGC();
        }

        override protected void OnExecuteCore()
        {
            //Navigate to the user interface of the plugin.

            if (_appService != null)
            {
                _appService.Navigate(_MediaItemImportView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.ExpandTrayPanel);
            }
        }

        public override void Initplugin()
        {
            base.Initplugin();
            GetDevices();
        }

        /// <summary>
        /// The value is shown on the enumeration progress bar: 0 when a new folder enumeration
        /// starts, 100 when disc results arrive.
        /// </summary>
        protected override void PluginClearMediaItemList(double dbProgressValue)
        {
            if (_MediaItemImportView != null)
            {
                _MediaItemImportView.ImportControlPanel.EnumProgress.Value = dbProgressValue;
                _MediaItemImportView.SelectItemPanel.MediaListBox.ClearSelectedItems();
            }

            MediaItemImportDataModel.ClearMediaItemList();
        }

        override protected void SelectAllBehavior()
        {
            // Select-all from outside only checks the box, and only when the box is enabled.
            // Through SelectAllCheckBox_Checked, that selects the list.
            if (_MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsEnabled)
            {
                _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = true;
            }
        }

        override protected void RefreshBehavior()
        {
            if (_MediaItemImportView != null)
            {
                // Refresh re-runs the folder-selection logic for the tree's current path.
                ExploreTreeView_SelectedItemChanged(null, null);
            }
        }

        override protected void ReLayoutView()
        {
            base.ReLayoutView();
            ShowDVDUI(false);
            _MediaItemImportView.SelectItemPanel.MediaListBox.ItemTemplateSelector = _MediaItemImportView.Resources["ImportItemTemplateSelector"] as DataTemplateSelector;          
        }

        virtual protected void UnReLayoutView()
        {
            _MediaItemImportView.ExploreTreeView.RemoveShellChange();
            //OEM part
            OEMUnRelayoutView();
        }

        override protected void CreateViewModel()
        {
            _MediaItemImportViewModel = new MediaItemImportViewModel();
        }

        override protected void DeleteViewModel()
        {
            _MediaItemImportViewModel = null;
        }

        override protected void DeviceAdded(MediaDevice md)
        {
            // Device notices are queued to the UI thread at Send priority. Only file devices are
            // added here; GetDevices puts disc devices in the list.
            Application.Current.Dispatcher.BeginInvoke(
              DispatcherPriority.Send,
              new VoidOneDelegate(DeviceAdded2), md);
            md = null;
        }

        void DeviceAdded2(object o)
        {
            MediaFileDevice device = o as MediaFileDevice;
            if (device != null)
            {
                AddDevice(device);
            }
            device = null;
        }

        override protected void DeviceRemoved(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(
              DispatcherPriority.Send,
              new VoidOneDelegate(DeviceRemoved2), md);
            md = null;
        }

        /// <summary>
        /// Only removable-disk and CD-ROM file devices leave the list here. If the removed device
        /// is the one being shown (in DVD mode, matched by disc path), the view is refreshed and
        /// the empty text is shown. Any exception is reported in a message box.
        /// </summary>
        void DeviceRemoved2(object o)
        {
          MediaDevice device = o as MediaDevice;
          if (device is MediaFileDevice)
          {
            // Remove the device from deviceList
            if (device.DeviceType == UnifiedDeviceIOLib._EDeviceType.eDEVICE_TYPE_REMOVABLE_DISK ||
              device.DeviceType == UnifiedDeviceIOLib._EDeviceType.eDEVICE_TYPE_CDROM)
            {
              if (ImportDeviceDataModel.DeviceList.Contains(device))
              {
                ImportDeviceDataModel.DeviceList.Remove(device);
              }
            }
          }
          // Remove the device from MediaItemList if is is shown in the viewer

            try
            {
                //DVD device
                if (_MediaItemImportViewModel.DeviceMode == DeviceMode.DVD)
                {
                  MediaVideoDiscDevice mediaVideoDiscDevice = device as MediaVideoDiscDevice;
                  if (mediaVideoDiscDevice != null)
                  {
                    if (mediaVideoDiscDevice.DVDPath == (ImportDeviceDataModel.CurrentMediaDevice as MediaVideoDiscDevice).DVDPath)
                    {
                      ExploreTreeView_SelectedItemChanged(null, null);

                      if (_MediaItemImportView != null)
                      {
                        _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
                      }
                    }
                  }
                }
                else
                {
                    if (ImportDeviceDataModel.CurrentMediaDevice == device)
                    {
                        ExploreTreeView_SelectedItemChanged(null, null);

                        if (_MediaItemImportView != null)
                        {
                            _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception eve)
            {
                MessageBox.Show(eve.Message);
            }

            device = null;
        }

        virtual protected void GetDevices()
        {
            // File devices of the file category are appended, and DVD volume devices are inserted
            // at index 0, which puts a disc device first as the rest of the class expects.
            foreach (MediaDevice md in GGDeviceIOManager.GetInstance().DeviceList)
            {
                if (md is MediaFileDevice && ((md.DeviceCategory & (uint)UnifiedDeviceIOLib._EDeviceCategory.eDEVCAT_FILE) != 0))
                    AddDevice(md as MediaFileDevice);
                else if (md.DeviceType == UnifiedDeviceIOLib._EDeviceType.eDEVICE_TYPE_VOLUME_DVD)
                    InsertDevice(md as MediaVideoDiscDevice);
            }
        }


        //Plugin Variale Setting
        virtual protected void InstallDeviceChangeSetting()
        {
        }
        /// <summary>
        /// Empty hooks for derived plug-ins, paired as install and uninstall. The install hooks run
        /// from the view's Loaded handler and the uninstall hooks from OnCleanup.
        /// </summary>
        virtual protected void UnInstallDeviceChangeSetting()
        {
        }

        //install other device needed event handler or setting in this function, 
        //called at the end of the function InstallPluginView.
        virtual protected void InstallPluginMiscSetting()
        {
        }

        virtual protected void UnInstallPluginMiscSetting()
        {
        }
        /// <summary>
        /// By default, a finished import is passed on to MergeToMLE.
        /// </summary>
        virtual protected void ImportCompleted_Action(object o)
        {
            MergeToMLE(o);
        }

        /// <summary>
        /// Hook that runs after each file or disc enumeration finishes, including empty or dropped
        /// results.
        /// </summary>
        virtual protected void EnumCompletedAction()
        {
        }

        virtual protected void EnumObjects(int nSearchSubFolder)
        {
            // The default enumeration lists pictures, videos and audio together.
            EnumObjects(nSearchSubFolder, UnifiedDeviceIOLib._EFileObjectEnumFilter.eFILE_OBJECT_ENUM_CAP_PICTURE | UnifiedDeviceIOLib._EFileObjectEnumFilter.eFILE_OBJECT_ENUM_CAP_VIDEO | UnifiedDeviceIOLib._EFileObjectEnumFilter.eFILE_OBJECT_ENUM_CAP_AUDIO);
        }

        virtual protected void SetImportButtonStatus()
        {
            int numItemsInMediaList = _MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems.Count;
            if (numItemsInMediaList > 0)
            {
                _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = true;
            }
            else
            {
                _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            }
        }


        #endregion
        //------------------------------------------------------------------------------
        #region OEM part
        protected void OEMMediaListBox_GroupLBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When _UpdateNewEventPanelText is false, the handler detaches itself and returns.
            // Otherwise the event name becomes the creation time of the first selected item in
            // list order, or the default import folder when nothing is selected. The flag is set
            // before the text is written.
            if (!_UpdateNewEventPanelText)
            {
                _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged -= OEMMediaListBox_GroupLBSelectionChanged;
                return;
            }
            string strTextTemp = FolderHelper.GetDefaultImportFolder(_appService);

            int counter = _MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems.Count;
            if (counter != 0)
            {
                counter= ImportDeviceDataModel.MediaItemList.Count;
                for (int i = 0; i < counter; i++)
                {
                    object obj = ImportDeviceDataModel.MediaItemList[i];
                    if (_MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems.Contains(obj))
                    {
                        IIncrementalImport mediaItem = obj as IIncrementalImport;
                        if (mediaItem != null)
                        {
                            Win32API.FILETIME stFileTime = mediaItem.FileCreateTime;
                            strTextTemp = Win32API.GetSystemTimeString(stFileTime);
                            break;
                        }
                    }
                }
            }

            _UpdateNewEventPanelTextFromGLBSelectionChanged = true;
            _NewEventPanel.EventComboBox.Text = strTextTemp;
        }

        protected override void CreateAddImportItemToMLEPanel()
        {
            // The add-to-MLE panel is created hidden and placed on the view's base grid. The
            // importing view's My Video button makes it visible, and the layout root is disabled
            // while the outer view stays enabled.
            base.CreateAddImportItemToMLEPanel();
            _AddImportItemToMLEPanel.Visibility = Visibility.Hidden;
            _ImportingPlugin.ImportingView.MyVideoButton.Click += MyVideoButton_Click;
            _AddImportItemToMLEPanel.OKButton.Click += OKButton_Click;

            _MediaItemImportView.IsEnabled = true;
            _MediaItemImportView.LayoutRoot.IsEnabled = false;
            _MediaItemImportView.BaseGrid.Children.Add(_AddImportItemToMLEPanel);
            //for the customized version, don't add the image to MLE automatically
            if (_customizedForFJ)
            {
                _AddImportItemToMLEPanel.Visibility = Visibility.Hidden;
            }
        }

        void MyVideoButton_Click(object sender, RoutedEventArgs e)
        {
            _AddImportItemToMLEPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Detaches the OK handler and takes the panel off the grid. The field is cleared even when
        /// no panel existed.
        /// </summary>
        private void RemoveAddImportItemToMLEPanel()
        {
            if (_AddImportItemToMLEPanel != null)
            {
                _AddImportItemToMLEPanel.OKButton.Click -= OKButton_Click;
                _MediaItemImportView.BaseGrid.Children.Remove(_AddImportItemToMLEPanel);
            }
            _AddImportItemToMLEPanel = null;
        }

        private void MediaItemImportPlugin_GetAllMediaItemThumbnailCompletedEvent()
        {
            // In auto-import mode, once all thumbnails are done, the Import button is clicked if
            // it is enabled, which means something is selected.
            if (AutoImportMode)
            {
                if ((_MediaItemImportView != null) && (_MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled))
                {
                    this._MediaItemImportView.ImportControlPanel.ImportButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }
                else
                {
                    //in the customized version, if failed to import any media item, should exit the plug-in automatically.
                    if (_customizedForFJ)
                    {
                        _appService.MessageBox.Show(ResourceLoaderFJ.LoadString("IMPORTER_WARNING_NOCLIPS"));
                        this._MediaItemImportView.ImportControlPanel.ExitButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    }
                }
            }
        }

        private void OEMInstallPluginMiscSetting()
        {
            GetAllMediaItemThumbnailCompletedEvent += new GetAllMediaItemThumbnailCompletedEventHandler(MediaItemImportPlugin_GetAllMediaItemThumbnailCompletedEvent);
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged += OEMMediaListBox_GroupLBSelectionChanged;
        }

        private void OEMUnInstallPluginMiscSetting()
        {
            GetAllMediaItemThumbnailCompletedEvent -= MediaItemImportPlugin_GetAllMediaItemThumbnailCompletedEvent;
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged -= OEMMediaListBox_GroupLBSelectionChanged;
        }

        private void OEMUnRelayoutView()
        {
            RemoveAddImportItemToMLEPanel();
        }
        protected void MediaItemImportPlugin_D3DNotify(UnifiedDeviceIOLib._ECapDevD3DImageEventType nCode, object varValue1, object varValue2)
        {
            try
            {
                if (nCode == UnifiedDeviceIOLib._ECapDevD3DImageEventType.eCAP_EVT_D3D_SURFACE_READY)
                {
                    // On a surface-ready notice, the previous surface pointer is released and a
                    // new IUnknown pointer is taken from the new object before the UI thread hands
                    // it to the play handle. Any other notice only asks the image to update.
                    _D3DSurfaceObj = varValue1;
                    if (_D3DSurfacePtr != IntPtr.Zero)
                    {
                        Marshal.Release(_D3DSurfacePtr);
                    }

                    if (_D3DSurfaceObj != null)
                        _D3DSurfacePtr = Marshal.GetIUnknownForObject(_D3DSurfaceObj);
                    else
                        _D3DSurfacePtr = IntPtr.Zero;
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidDelegate(SetD3DImage));
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidDelegate(UpdateD3DImage));
                }
            }
            catch (Exception ex)
            {
                string strMessage = nCode.ToString();
                ImportHelper.ShowExceptionMessage(ex, "D3DNotify Error", "[MediaImporter][MediaItemImportPlugin][D3DNotify]", new string[] { strMessage });
            }
        }

        private void SetD3DImage()
        {
            if (_PlayHandle != null)
            {
                _PlayHandle.D3DImage.SetD3DImage(_D3DSurfacePtr);
            }
        }

        private void UpdateD3DImage()
        {
            if (_PlayHandle != null)
            {
                _PlayHandle.D3DImage.UpdateD3DImage();
            }
        }

        protected void ClearD3DImage()
        {
            if (_PlayHandle != null)
            {
                _PlayHandle.D3DImage.ClearD3DImage();
            }
            // The image is cleared first. Then the surface's runtime wrapper is fully released and
            // the stored pointer is released once, leaving both fields empty for the next surface.
            if (_D3DSurfaceObj != null)
                Marshal.FinalReleaseComObject(_D3DSurfaceObj);

            _D3DSurfaceObj = null;

            if (_D3DSurfacePtr != IntPtr.Zero)
            {
                Marshal.Release(_D3DSurfacePtr);
            }
            _D3DSurfacePtr = IntPtr.Zero;
        }
        #endregion
        protected void PlayEndNotify2()
        {
            ClearD3DImage();
            _PlayHandle.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(playHandle_IsVisibleChanged);
            _PlayHandle.RemovePlayHandle();
            _PlayHandle = null;
        }
        protected void StopPlay()
        {
            // Stops the manager's playback, frees the surface and removes the play handle. With no
            // active handle, nothing happens.
            if (_PlayHandle != null)
            {
                GGDeviceIOManager.GetInstance().StopPlay();
                //clean the surface data
                ClearD3DImage();

                //Clean up the playHandle display
                _PlayHandle.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(playHandle_IsVisibleChanged);
                _PlayHandle.RemovePlayHandle();
                _PlayHandle = null;
            }
        }

        protected void PlayHandleFunction(UnifiedDeviceIOLib.IDeviceIODevice device, bool bIsFile, PlayHandle playHandle)
        {
            // A click on the handle that is already playing stops playback and returns. A click on
            // another handle stops the current one, waits 500 ms, then starts the new item with
            // that handle's window handle as the target.
            ListBoxItem listItem = CommonOperation.FindAncestor(typeof(ListBoxItem), playHandle) as ListBoxItem;
            if (listItem != null)
            {

                if (_PlayHandle != null)
                {
                    GGDeviceIOManager.GetInstance().StopPlay();
                    //clean the surface data
                    ClearD3DImage();

                    //Clean up the playHandle  
                    _PlayHandle.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(playHandle_IsVisibleChanged);
                    _PlayHandle.RemovePlayHandle();
                    //Just Stop when the play Button is pressed when playing
                    if (_PlayHandle == playHandle)
                    {
                        _PlayHandle = null;
                        return;
                    }
                    Thread.Sleep(500);

                }

                _PlayHandle = playHandle;
                this._PlayHandle.IsVisibleChanged += new DependencyPropertyChangedEventHandler(playHandle_IsVisibleChanged);

                ImportItem item = listItem.DataContext as ImportItem;

                GGDeviceIOManager.GetInstance().PlayObject(device, item, _PlayHandle.Handle.ToInt32(), bIsFile);

            }
        }

        void playHandle_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Playback stops as soon as its handle stops being visible.
            if (_PlayHandle.IsVisible == false)
            {
                StopPlay();
            }
        }

        protected void PlayHandle_MouseOver(PlayHandle playHandle)
        {
            // A file item's play handle is shown when PlayCapability is already 1 or the manager
            // reports a nonzero playback capability, and the answer is cached as 1. Disc items
            // always show the handle. A handle still at hidden opacity is collapsed.
            ListBoxItem listItem = CommonOperation.FindAncestor(typeof(ListBoxItem), playHandle) as ListBoxItem;
            if (listItem != null)
            {
                ImportFileItem mediaItem = listItem.DataContext as ImportFileItem;
                if (mediaItem != null)
                {
                    if (mediaItem.PlayCapability == 1 || GGDeviceIOManager.GetInstance().GetItemPlayBackCap(mediaItem.FileObject) != 0)
                    {
                        playHandle.Opacity = DISPLAY_ITEM_OPACITY;
                        mediaItem.PlayCapability = 1;
                    }
                }
                ImportDVDItem dvdItem = listItem.DataContext as ImportDVDItem;
                if (dvdItem != null)
                {
                    playHandle.Opacity = DISPLAY_ITEM_OPACITY;
                }
            }
            if(playHandle.Opacity == HIDDEN_ITEM_OPACITY)
            {
                playHandle.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        // Goal : Wait the backgorund enumeration completed.
        protected void WaitStopEnumingObject()
        {
            // Raises the stop flag if an enumeration is running, then polls every 10 ms on the
            // calling thread until the manager reports none, and finally stops image creation. The
            // calling thread is blocked for as long as the enumeration takes to stop.
            if (GGDeviceIOManager.GetInstance().IsEnuming)
                GGDeviceIOManager.GetInstance().SetStopEnumFlag();

            while (true)
            {
                if (!GGDeviceIOManager.GetInstance().IsEnuming)
                    break;

                Thread.Sleep(10);
            }

            GGDeviceIOManager.GetInstance().StopCreateImage();
        }

        protected override void WaitProgressingWork()
        {
            WaitStopEnumingObject();
        }

        virtual protected void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            Import(MultiImport_ImportToEventSetting);
        }

        protected void Import(Predicate<FolderType> ImportSetting)
        {
            // _ImportStart blocks a second import while one runs. It is cleared when the setting
            // predicate refuses, and in OnCleanup.
            if (_ImportStart || _MediaItemImportView == null)
            {
                return;
            }
            _ImportStart = true;

            // Playback and enumeration stop before the selection is read, so the list does not
            // change while it is copied.
            StopPlay();
            WaitStopEnumingObject();

            #region Sort the Selected Items of Media Item List

            MultiImport_SortAndSetImportItems();

            #endregion Sort the Selected Items of Media Item List

            // The folder type is Image for file mode and BDVideo for any disc mode, including
            // DVD-Video.
            FolderType folderType = FolderType.BlankFolder;

            //Import Files 
            if (_MediaItemImportViewModel.DeviceMode == DeviceMode.File)
            {
                folderType = FolderType.Image;
            }
            else
            {
                folderType = FolderType.BDVideo;
            }

            // The predicate decides from the folder type whether to go ahead. On refusal the guard
            // is cleared and nothing else happens.
            if (ImportSetting(folderType))
            {
                _MediaItemImportView.IsEnabled = false;
                //this property is uesd by dispose function for the intefering the device plug-in or not
                _CanRefresh = false;

                //Show the Progressing Busy Bar
                if (_ImportingPlugin == null)
                {
                    // The importing plug-in is created once and reused for later imports.
                    _ImportingPlugin = new ImportingPlugin(Title);
                }

                _ImportingPlugin.ExitImportViewEvent += new ImportingPlugin.ExitImportViewEventHandler(_ImportingPlugin_ExitImportViewEvent);
                _ImportingPlugin._CustomizedForFJ = _customizedForFJ;
                ImportingPluginCustomize();
                // End message: off when run by proxy, otherwise set from IsToEvent.
                // _ImmediatelyNotify turns it off in every case.
                if (ExecuteByProxy)
                {
                    _ImportingPlugin.ShowEndMessage = false;
                }
                else
                {
                    _ImportingPlugin.ShowEndMessage = IsToEvent;
                }
                //When importe to the media library, don't show the span message box
                if (_ImmediatelyNotify)
                {
                    _ImportingPlugin.ShowEndMessage = false;
                }

                // Exiting the application is blocked while the import runs. The selected items
                // reach the importing plug-in before it starts, and ImportCompletedEx is
                // subscribed before the manager's import call.
                _appService.HeaderController.AllowsExitApp = false;
                
                _ImportingPlugin.SetImportDatas(ImportDeviceDataModel.MultiImport_SelectedItemList);
                _appService.ExecuteExternalPlugin(_ImportingPlugin, ExecutePurpose.General, null, AbortCallback, CompleteCallback);

                #region Connect to the Cyrofen.FensaVik.DeviceIOWrapper.GGDeviceIOManager.GetInstance()

                GGDeviceIOManager.GetInstance().ImportCompletedEx += ImportCompletedEx;

                if (_MediaItemImportViewModel.DeviceMode == DeviceMode.File)
                {
                    GGDeviceIOManager.GetInstance().ImportFileItemsEx(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, ImportDeviceDataModel.MultiImport_SelectedItemList, ImportDeviceDataModel.MultiImport_ImportFolderList);
                }
                else
                {
                    GGDeviceIOManager.GetInstance().ImportDVDItemsEx(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, ImportDeviceDataModel.MultiImport_SelectedItemList, ImportDeviceDataModel.MultiImport_ImportFolderList, _MediaItemImportViewModel.SubTitle, _MediaItemImportViewModel.Language);
                }
                #endregion
            }
            else
            {
                _ImportStart = false;
            }
        }

        private void MultiImport_SortAndSetImportItems()
        {
            // Both import lists, the unmonitored folder list and the total size are reset before
            // AddImportItem refills them.
            ImportDeviceDataModel.MultiImport_SelectedItemList.Clear();
            ImportDeviceDataModel.MultiImport_ImportFolderList.Clear();
            _MultiImport_UnMonitorFolderList.Clear();
            ImportDeviceDataModel.ImportTotalSize = 0;
            // File mode and the Blu-ray or HD disc formats take the selected items in list order,
            // which for files is sorted path order.
            if (_MediaItemImportViewModel.DeviceMode == DeviceMode.File || (_MediaItemImportViewModel.DeviceMode == DeviceMode.DVD && _DVDType != DVDType.DVD))
            {
                foreach (ImportItem item in ImportDeviceDataModel.MediaItemList)
                {
                    if (_MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems.Contains(item))
                    {
                        AddImportItem(item);
                    }
                }
            }
            else
            {
                // DVD-Video takes checked titles in ascending index order, then the chapters the
                // helper filters against those titles. The chosen subtitle and language are stored
                // for the import call.
                _SelectedTitleList.Sort();
                foreach (uint titleIndex in _SelectedTitleList)
                {
                    AddImportItem(MediaItemImportDataModel.TitleList[(int)titleIndex]);
                }

                List<ImportItem> tempList = ImportDVDHelper.FilterImportChapters(_DVDType, _MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems, _SelectedTitleList);

                foreach (ImportItem item in tempList)
                {
                    AddImportItem(item);
                }

                tempList.Clear();
                tempList = null;
                _MediaItemImportViewModel.SubTitle = _MediaItemImportView.SubTitleComboBox.SelectedItem as string;
                _MediaItemImportViewModel.Language = _MediaItemImportView.LanguageComboBox.SelectedItem as string;
            }
        }

        /// <summary>
        /// Hook for derived plug-ins to adjust the importing plug-in before it runs.
        /// </summary>
        virtual protected void ImportingPluginCustomize()
        {
        }
    }
}
