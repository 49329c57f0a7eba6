/*
 * Lets the user pick an audio disc drive, lists its tracks, chooses an output format, quality and
 * file naming rule, and rips the selected tracks through the GGDeviceIOManager singleton.
 * InitializeCore builds the view and subscribes to the manager's track enumeration events. The
 * view's Loaded handler wires the controls and selects a drive, and each drive selection stops any
 * running enumeration and starts a new one. Enumeration callbacks are marshalled onto the UI
 * dispatcher, where they fill the shared data model's MediaItemList and then chain optional
 * CD-text and FreeDB lookups. The Import button hands the selection to an ImportingPlugin progress
 * view and to the manager, and OnCleanup undoes every subscription before dropping the view.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Cyrofen.FensaVik.Core;
    using Cyrofen.FensaVik.DeviceIOWrapper;
    using Cyrofen.FensaVik.PluginCommon;
    using UnifiedDeviceIOLib;
    using Cyrofen.FensaVik.SharedUI;
    using Cyrofen.FensaVik.MediaImporter;

    [PluginInfo("Import", "191AF3C8-237A-4e23-BD71-A31EC0FDA9D1")]
    public partial class AudioDiscImportPlugin : DeviceImportPlugin
    {
        #region Private Fields

        private AudioDiscImportView _AudioDiscImportView;
        private AudioDiscImportViewModel _AudioDiscImportViewModel;
        private AudioDiscSettingPanel _settingPanel;
        private ImportingPlugin _ImportingPlugin;
        private bool _isPlaying;
        private ToggleButton _currentPlayButton;
        /// <summary>
        /// Index of the track being played; UInt32.MaxValue means no track, and SetPlayButtonStatus
        /// resets it to that value when playback stops.
        /// </summary>
        private UInt32 _playIndex = UInt32.MaxValue;
        /// <summary>
        /// EnumComplete reads these two flags to decide whether a CD-text or FreeDB lookup still
        /// has to run after enumeration; DeviceComboBox_SelectionChanged clears both so every newly
        /// selected drive gets its own lookups.
        /// </summary>
        private bool _getCDTextDone;
        private bool _getFreeDBDone;
        /// <summary>
        /// Set when ImportButton_Click starts an import so a second click is ignored; cleared again
        /// when the import setting is rejected and in OnCleanup.
        /// </summary>
        private bool _ImportStart;
        protected string _FolderPath;

        #endregion

        #region Constructor
        public AudioDiscImportPlugin()
        {
            // Ripped tracks default to the user's My Music folder; title, description and
            // thumbnail come from the resource files.
            _DefaultImportFolder = EnvironmentHelper.GetMyMusic();
            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_AUDIODISC");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_AUDIODISC");
            _thumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromAudioDisc.png", UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region Device Functionality
        #region public Function
        public override void ClearCurrentDeviceAndDeviceList()
        {
            this.GetDataModel().ClearCurrentDeviceAndDeviceList();
        }

        public void AddDevice(MediaAudioDiscDevice AudioDiscDevice)
        {
            // DeviceList is the device combo box's ItemsSource once InstallDeviceChangeSetting has
            // run, so an added device shows up in the list straight away. No duplicate check is
            // made here.
            this.GetDataModel().DeviceList.Add(AudioDiscDevice);
        }


        #endregion

        #region Protected Method
        /// <summary>
        /// Import is disabled first because the track list is about to be emptied.
        /// WaitProgressingWork blocks until any running enumeration has stopped. The list is then
        /// cleared with the progress bar reset to 0, and only after that is the new device stored.
        /// A null device disables the settings and shows the "no files" text.
        /// </summary>
        protected void SetCurrentDevice(MediaAudioDiscDevice AudioDiscDevice)
        {
            this._AudioDiscImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            this.WaitProgressingWork();

            this.PluginClearMediaItemList(0);
            this.GetDataModel().CurrentMediaDevice = AudioDiscDevice;

            this._AudioDiscImportView.SettingsContent.IsEnabled = AudioDiscDevice != null;
            this._AudioDiscImportView.NoFilesTB.Visibility = (AudioDiscDevice == null) ? Visibility.Visible : Visibility.Hidden;

        }
        #endregion

        #endregion
        #region Protected Properties
        /// <summary>
        /// Returns the same data model as GetDataModel, so the base class and this class share one
        /// set of devices, tracks and settings.
        /// </summary>
        protected override ImportDeviceDataModel ImportDeviceDataModel
        {
            get
            {
                return this._AudioDiscImportViewModel.AudioDiscImportDataModel;
            }
        }

        protected override System.Windows.UIElement ImportDeviceView
        {
            get { return this._AudioDiscImportView; }
        }
        #endregion

        #region Private Method
        private AudioDiscImportDataModel GetDataModel()
        {
            return this._AudioDiscImportViewModel.AudioDiscImportDataModel;
        }

        /// <summary>
        /// The combo box is bound to DeviceList before SelectionChanged is subscribed. Setting
        /// SelectedItem or SelectedIndex afterwards therefore runs DeviceComboBox_SelectionChanged
        /// and starts enumeration. The device matching GetActiveDeviceName is preferred, with the
        /// first device as the fallback. With an empty list nothing is selected and no enumeration
        /// starts.
        /// </summary>
        private void InstallDeviceChangeSetting()
        {
            this._AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.ItemsSource = GetDataModel().DeviceList;
            this._AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectionChanged += new SelectionChangedEventHandler(DeviceComboBox_SelectionChanged);
            if (this.GetDataModel().DeviceList.Count > 0)
            {
                string nameDevice = GetActiveDeviceName();
                foreach (MediaDevice item in this.GetDataModel().DeviceList)
                {
                    if (item.DeviceName == nameDevice)
                    {//for device changed
                        _AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem = item;
                        break;
                    }
                }

                // Still -1 when no device name matched the active one.
                if (_AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex == -1)
                {
                    _AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                }
            }
        }

        private void UnInstallDeviceChangeSetting()
        {
            this._AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectionChanged -= DeviceComboBox_SelectionChanged;
        }

        /// <summary>
        /// Runs only once per view instance: the _Loaded guard and the self-unsubscribe both stop a
        /// repeat. InstallDeviceChangeSetting selects a drive, and so starts enumeration, before
        /// InitilialSettingPanel builds the settings panel. The busy cursor is closed at the end of
        /// setup.
        /// </summary>
        private void _AudioDiscImportView_Loaded(object sender, RoutedEventArgs e)
        {
            TraceEx.WriteInfo("Import Audio Disc, Load View", "ImportAudioDisc");
            if (_Loaded || this._AudioDiscImportView == null)
            {
                return;
            }

            _Loaded = true;
            _AudioDiscImportView.Loaded -= _AudioDiscImportView_Loaded;
            this.SetEventView();

            this.ReLayoutView();
            //AudioDisc only support: importing all tracks, no skip old file support
            this._AudioDiscImportView.ImportControlPanel.SkipOldStackPanel.Visibility = Visibility.Hidden;
            this._AudioDiscImportView.ImportControlPanel.SkipOldStackPanel.IsEnabled = false;
            //ViewModel
            this._AudioDiscImportView.AudioListView.ItemsSource = GetDataModel().MediaItemList; //Set load MediaItemList

            this._AudioDiscImportView.AudioListView.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(AudioListView_MouseLeftButtonDown);
            this.InstallNewEventPanelSetting(this._AudioDiscImportView.NewEventPanel);
            this._AudioDiscImportView.ImportControlPanel.ImportButton.Click += new RoutedEventHandler(ImportButton_Click);
            this._AudioDiscImportView.ImportControlPanel.ExitButton.Click += new RoutedEventHandler(ExitButton_Click);
            this._AudioDiscImportView.AudioListView.SelectionChanged += new SelectionChangedEventHandler(AudioListView_SelectionChanged);
            this.InstallDeviceChangeSetting();

            this.InstallDeviceNotify();

            this.InitilialSettingPanel();
            this._appService.BusyCursor.Close();

        }

        private void SetPlayButtonStatus(object data)
        {
            // A boxed bool: true puts the button into the stopped state, with the button
            // unchecked, the flag cleared and the index reset; false puts it into the playing
            // state. _currentPlayButton must already be set.
            bool newPlayStatus = (bool)data;
            if (newPlayStatus)
            {
                _currentPlayButton.IsChecked = false;
                _isPlaying = false;
                _playIndex = uint.MaxValue;
            }
            else
            {
                _currentPlayButton.IsChecked = true;
                _isPlaying = true;
            }
        }

        private void AudioListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Import is enabled only while at least one track row is selected. EnumComplete calls
            // SelectAll, so Import becomes enabled after any enumeration that found tracks.
            int selectedCount = this._AudioDiscImportView.AudioListView.SelectedItems.Count;
            if (selectedCount > 0)
            {
                this._AudioDiscImportView.ImportControlPanel.ImportButton.IsEnabled = true;
            }
            else
            {
                this._AudioDiscImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks while an import is already running or after the view has been
            // released by OnCleanup.
            if (_ImportStart || this._AudioDiscImportView == null)
            {
                return;
            }

            _ImportStart = true;
            // Every per-import value is reset: folder, selected items, folders excluded from
            // monitoring and total size. The model then holds only the rows selected now.
            GetDataModel().ImportFolder = string.Empty;

            GetDataModel().SelectedMediaItemList.Clear();

            this._UnMonitorFolder = string.Empty;
            this._MultiImport_UnMonitorFolderList.Clear();

            GetDataModel().ImportTotalSize = 0;

            foreach (ImportAudioItem mediaItem in this._AudioDiscImportView.AudioListView.SelectedItems)
            {
                GetDataModel().AddImportItem(mediaItem);
            }

            // When the import setting is rejected, the else branch clears _ImportStart so the user
            // can try again. On success the whole view is disabled for the length of the import.
            if (this.SingleImport_ImportToEventSetting(FolderType.Music))
            {
                this._AudioDiscImportView.IsEnabled = false;

                // Subscribed before the rip starts so that the completion notification cannot be
                // missed; AudioDiscImportPlugin_ImportCompleted removes the subscription again.
                GGDeviceIOManager.GetInstance().ImportCompleted += new MoreParameterDelegate(AudioDiscImportPlugin_ImportCompleted);
                this._CanRefresh = false;

                // The progress plugin is created once and reused for later imports until OnCleanup
                // drops it.
                if (_ImportingPlugin == null)
                {
                    _ImportingPlugin = new ImportingPlugin(this.Title);
                }

                // Exiting the application is blocked while the rip runs. The progress plugin gets
                // the selected items and runs with AbortCallback and CompleteCallback.
                _appService.HeaderController.AllowsExitApp = false;
                _ImportingPlugin.SetImportDatas(GetDataModel().SelectedMediaItemList);

                _appService.ExecuteExternalPlugin(_ImportingPlugin, ExecutePurpose.None, null,
                                                 new ExternalPluginCallback(AbortCallback),
                                                 new ExternalPluginCallback(CompleteCallback));

                // ImportFolder was emptied at the top of this method and is read only after
                // SingleImport_ImportToEventSetting has returned true. Format is passed by name,
                // and the NamingRule enum is passed as its integer value.
                GGDeviceIOManager.GetInstance().ImportAudioDiscItems(GetDataModel().CurrentMediaDevice.DeviceIODevice,
                                                                         this.GetDataModel().SelectedMediaItemList,
                                                                         this.GetDataModel().ImportFolder,
                                                                         this.GetDataModel().AudioFormat.Name,
                                                                         this.GetDataModel().Quality,
                                                                         (int)GetDataModel().NamingRule);
            }
            else
            {
                _ImportStart = false;
            }

        }

        private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Playback is stopped and both lookup flags are cleared before switching. A selection
            // that is not a MediaAudioDiscDevice becomes null, which clears the list, and
            // EnumAudioItem then starts nothing.
            this.StopPlayBack();
            this._getFreeDBDone = false;
            this._getCDTextDone = false;
            this.SetCurrentDevice(_AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem as MediaAudioDiscDevice);
            //stop current enum
            if (GGDeviceIOManager.GetInstance().IsEnuming)
            {
                GGDeviceIOManager.GetInstance().SetStopEnumFlag();

            }
            this.EnumAudioItem();

        }

        /// <summary>
        /// Removes itself, so each import's subscription fires once. The first argument is handed
        /// to MergeToMLE on the UI dispatcher. Null is returned only because MoreParameterDelegate
        /// must return an object.
        /// </summary>
        private object AudioDiscImportPlugin_ImportCompleted(object[] objectArray)
        {
            TraceEx.WriteInfo("Import Complete", "ImportAudioDisc");
            GGDeviceIOManager.GetInstance().ImportCompleted -= AudioDiscImportPlugin_ImportCompleted;
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                                                      new VoidOneDelegate(this.MergeToMLE), objectArray[0]);

            objectArray = null;
            return null;
        }




        /// <summary>
        /// A fresh settings panel replaces any earlier one each time this runs. The format list is
        /// filled from the device if it is still empty. WMA is preselected when present, otherwise
        /// the first entry. For example, the list {MP3, WMA} gives index 1. Handlers are attached
        /// after the initial indexes are set, so those first values are written to the model
        /// directly rather than through the handlers.
        /// </summary>
        private void InitilialSettingPanel()
        {
            if (this._settingPanel == null)
            {
                this._settingPanel = new AudioDiscSettingPanel();
                this._AudioDiscImportView.SettingsContent.SetContent(this._settingPanel);
            }
            else
            {
                this._settingPanel = null;
                this._settingPanel = new AudioDiscSettingPanel();
                this._AudioDiscImportView.SettingsContent.SetContent(this._settingPanel);
            }

            //audio format
            this._settingPanel.AudioFormatComboBox.ItemsSource = GetDataModel().AudioFormatList;
            this._settingPanel.AudioFormatComboBox.SelectedIndex = 0;
            if (GetDataModel().AudioFormatList.Count == 0
                && GetDataModel().CurrentMediaDevice != null)
            {
                this.EnumAudioFormat();
            }

            int seletedIndex = 0;
            int index = 0;

            foreach (AudioFormat item in GetDataModel().AudioFormatList)
            {
                if (item.Name == "WMA")
                {
                    seletedIndex = index;
                    break;
                }
                ++index;
            }

            this._settingPanel.AudioFormatComboBox.SelectedIndex = seletedIndex;
            // Guards the indexer below; with no formats, the model's AudioFormat stays unchanged.
            if (GetDataModel().AudioFormatList.Count > 0)
            {
                GetDataModel().AudioFormat = GetDataModel().AudioFormatList[seletedIndex];
            }

            this._settingPanel.AudioFormatComboBox.SelectionChanged += new SelectionChangedEventHandler(AudioFormatComboBox_SelectionChanged);
            //quailty

            this._settingPanel.QuailtyComboBox.ItemsSource = GetDataModel().QualityList;
            this._settingPanel.QuailtyComboBox.SelectedIndex = 0;

            // QualityList must hold at least one entry at this point, since entry 0 becomes the
            // starting quality.
            GetDataModel().Quality = GetDataModel().QualityList[0].Quality;
            this._settingPanel.QuailtyComboBox.SelectionChanged += new SelectionChangedEventHandler(QuailtyComboBox_SelectionChanged);

            //naming rule
            this._settingPanel.ArtistNumTraceRadioBtn.Click += new RoutedEventHandler(RadioBtn_Click);
            this._settingPanel.AlbumNumTrackRadioBtn.Click += new RoutedEventHandler(RadioBtn_Click);
            this._settingPanel.NumTrackRadioBtn.Click += new RoutedEventHandler(RadioBtn_Click);


            this._settingPanel.GetCDTEXTCheckBox.Click += new RoutedEventHandler(GetCDTEXTCheckBox_Click);
            this._settingPanel.GetFREEDBCheckBox.Click += new RoutedEventHandler(GetFREEDBCheckBox_Click);

            // IsChecked is a nullable bool; comparing with true turns both null and false into
            // false.
            GetDataModel().GetCDInfo = this._settingPanel.GetCDTEXTCheckBox.IsChecked == true;
            GetDataModel().GetFreeDB = this._settingPanel.GetFREEDBCheckBox.IsChecked == true;
            // The naming rule starts as NUMBER_TRACKTITLE; RadioBtn_Click changes it when a rule
            // button is clicked.
            GetDataModel().NamingRule = NamingRule.NUMBER_TRACKTITLE;


        }

        private void GetFREEDBCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.GetDataModel().GetFreeDB = this._settingPanel.GetFREEDBCheckBox.IsChecked == true;
        }

        private void GetCDTEXTCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.GetDataModel().GetCDInfo = this._settingPanel.GetCDTEXTCheckBox.IsChecked == true;
        }

        /// <summary>
        /// One handler serves all three rule buttons. It matches the sender by reference and acts
        /// only when that button ended up checked, so otherwise the rule is left as it was.
        /// </summary>
        private void RadioBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender == _settingPanel.NumTrackRadioBtn && this._settingPanel.NumTrackRadioBtn.IsChecked == true)
            {
                GetDataModel().NamingRule = NamingRule.NUMBER_TRACKTITLE;
            }
            else if (sender == _settingPanel.AlbumNumTrackRadioBtn && this._settingPanel.AlbumNumTrackRadioBtn.IsChecked == true)
            {
                GetDataModel().NamingRule = NamingRule.ALBUM_NUMBER_TRACKTITLE;
            }
            else if (sender == _settingPanel.ArtistNumTraceRadioBtn && this._settingPanel.ArtistNumTraceRadioBtn.IsChecked == true)
            {
                GetDataModel().NamingRule = NamingRule.ARTIST_NUMBER_TRACKTITLE;
            }
        }

        private void QuailtyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, for example when the items source
            // changes; the model keeps its last quality then.
            if (this._settingPanel.QuailtyComboBox.SelectedIndex == -1)
            {
                return;
            }
            GetDataModel().Quality = ((QualityClass)this._settingPanel.QuailtyComboBox.SelectedItem).Quality;

        }

        private void AudioFormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._settingPanel.AudioFormatComboBox.SelectedIndex == -1)
            {
                return;
            }
            // The 'as' cast yields null if the selected item is not an AudioFormat.
            GetDataModel().AudioFormat = this._settingPanel.AudioFormatComboBox.SelectedItem as AudioFormat;
        }

        /// <summary>
        /// Runs only while the format list is empty and a device is set, so repeated calls never
        /// add duplicates. Each codec name is upper-cased and added; the loop does not stop at a
        /// match, so the last WMA index found wins. For example, codecs "mp3" and "wma" give MP3
        /// and WMA with default index 1. With no WMA, index 0 is used. A device that is not a
        /// DeviceIORipCDDevice adds nothing.
        /// </summary>
        private void EnumAudioFormat()
        {
            // UInt32.MaxValue marks "no WMA codec found".
            UInt32 defaultFormat = UInt32.MaxValue;
            if (GetDataModel().AudioFormatList.Count == 0
                && GetDataModel().CurrentMediaDevice != null)
            {
                DeviceIORipCDDevice cDDevice = GetDataModel().CurrentMediaDevice.DeviceIODevice as DeviceIORipCDDevice;
                if (cDDevice != null)
                {
                    for (UInt32 cnt = 0; cnt < cDDevice.GetCodecCount(); ++cnt)
                    {
                        GetDataModel().AudioFormatList.Add(new AudioFormat(cDDevice.GetCodecName(cnt).ToUpper()));
                        if (cDDevice.GetCodecName(cnt).ToUpper() == "WMA")
                        {
                            defaultFormat = cnt;
                        }
                    }
                }

                if (cDDevice != null && cDDevice.GetCodecCount() > 0)
                {
                    int seletedIndex = -1;

                    if (defaultFormat != UInt32.MaxValue)
                    {
                        seletedIndex = (int)defaultFormat;
                    }
                    else
                    {
                        seletedIndex = 0;
                    }

                    GetDataModel().AudioFormat = GetDataModel().AudioFormatList[seletedIndex];
                    // The combo box is updated only if the settings panel already exists; when
                    // called before InitilialSettingPanel, only the model is set.
                    if (this._settingPanel != null)
                    {
                        this._settingPanel.AudioFormatComboBox.SelectedIndex = seletedIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Formats are filled before the track enumeration is requested. The manager then reports
        /// results through the EnumRipCDItemBegin, Nofity and Completed events subscribed in
        /// InitializeCore.
        /// </summary>
        private void EnumAudioItem()
        {
            if (GetDataModel().AudioFormatList.Count == 0
                 && GetDataModel().CurrentMediaDevice != null)
            {
                this.EnumAudioFormat();
            }

            TraceEx.WriteInfo("Trigger EnumAudioItem", "ImportAudioDisc");
            if (GetDataModel() != null
                && GetDataModel().CurrentMediaDevice != null)
            {
                GGDeviceIOManager.GetInstance().EnumAudioDiscItem((GetDataModel().CurrentMediaDevice).DeviceIODevice);
            }
        }


        /// <summary>
        /// Manager callbacks are marshalled to the UI dispatcher at Input priority, because the
        /// handlers touch WPF controls and the bound collection.
        /// </summary>
        private void AudioDiscImportPlugin_EnumRipCDItemBegin()
        {

            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Input,
                new VoidDelegate(EnumBegin));
        }

        /// <summary>
        /// While tracks are being listed, the busy cursor is shown, Exit is disabled and the list
        /// is emptied.
        /// </summary>
        private void EnumBegin()
        {
            TraceEx.WriteInfo("Enum track Begin", "ImportAudioDisc");

            this._appService.BusyCursor.Show();
            this._AudioDiscImportView.ImportControlPanel.ExitButton.IsEnabled = false;
            GetDataModel().MediaItemList.Clear();
        }

        /// <summary>
        /// The progress bar is set to 100. Then at most one step runs: a CD-text lookup if it was
        /// requested and has not been done, otherwise a FreeDB lookup on the same terms, otherwise
        /// Exit is re-enabled and the busy cursor closed. The lookups report back through
        /// device_NotifyUpdateAlbumInfo. All rows are selected, which also enables Import through
        /// AudioListView_SelectionChanged.
        /// </summary>
        private void EnumComplete()
        {
            TraceEx.WriteInfo("Enum track Complete", "ImportAudioDisc");
            // The view may already be released by OnCleanup when this queued call runs.
            if (this._AudioDiscImportView == null)
            {
                return;
            }
            this._AudioDiscImportView.ImportControlPanel.EnumProgress.Value = 100;


            if (!this._getCDTextDone && GetDataModel().GetCDInfo)
            {
                this.GetCDText();
            }
            else if (!_getFreeDBDone && GetDataModel().GetFreeDB)
            {
                this.GetFreeDBInfo();
            }
            else
            {
                this._AudioDiscImportView.ImportControlPanel.ExitButton.IsEnabled = true;
                this._appService.BusyCursor.Close();
            }

            this._AudioDiscImportView.NoFilesTB.Visibility = (this._AudioDiscImportView.AudioListView.Items.Count > 0) ? Visibility.Hidden : Visibility.Visible;

            this._AudioDiscImportView.AudioListView.SelectAll();

        }

        private void AudioDiscImportPlugin_EnumRipCDItemNofity(ImportAudioItem mediaItem, int nProgress)
        {
            // Item and progress are packed into one object array because MoreParameterDelegate
            // takes a single object[].
            object[] arrayMediaItem = { mediaItem, nProgress };
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                new MoreParameterDelegate(this.EnumingAudioItem), arrayMediaItem);

            mediaItem = null;
        }

        /// <summary>
        /// array[0] is the track and array[1] the boxed int progress. The Contains check keeps the
        /// same item object from being listed twice. The "no files" text is hidden as soon as any
        /// track arrives.
        /// </summary>
        object EnumingAudioItem(object[] array)
        {
            ImportAudioItem mediaItem = (array[0] as ImportAudioItem);
            TraceEx.WriteInfo("Enuming" + mediaItem.TitleName, "ImportAudioDisc");
            if (!this.GetDataModel().MediaItemList.Contains(mediaItem))
            {
                this.GetDataModel().MediaItemList.Add(mediaItem);
            }
            if (this._AudioDiscImportView != null)
            {

                this._AudioDiscImportView.ImportControlPanel.EnumProgress.Value = (int)array[1];
                this._AudioDiscImportView.NoFilesTB.Visibility = Visibility.Hidden;
            }
            return null;
        }

        private void AudioDiscImportPlugin_EnumRipCDItemCompleted()
        {
            Application.Current.Dispatcher.BeginInvoke(
               System.Windows.Threading.DispatcherPriority.Input,
               new VoidDelegate(EnumComplete));
        }

        /// <summary>
        /// Same end state as CloseBusyCursor, but it tolerates a view already released by
        /// OnCleanup.
        /// </summary>
        private void LeaveBusyCursor()
        {
            if (this._AudioDiscImportView != null)
            {
                this._AudioDiscImportView.AudioListView.SelectAll();
                this._AudioDiscImportView.ImportControlPanel.ExitButton.IsEnabled = true;
            }
            this._appService.BusyCursor.Close();
        }

        /// <summary>
        /// Maps album lookup statuses to UI-thread handlers. FreeDB done or failed goes to
        /// GetFreeDBComplete(true/false), ID-only done to GetCDTextComplete(true), not-exist to
        /// GetCDTextComplete(false), and cancel or error to CloseBusyCursor. Other statuses are
        /// ignored. Background priority is below Input, so any enumeration callbacks already queued
        /// at Input priority run first.
        /// </summary>
        private void device_NotifyUpdateAlbumInfo(_EAlbumStatus lStatus)
        {

            if (lStatus == _EAlbumStatus.STATUS_NOTIFY_FREEDB_DONE)
            {
                Application.Current.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Background,
                           new VoidOneDelegate(GetFreeDBComplete), true);
            }
            else if (lStatus == _EAlbumStatus.STATUS_NOTIFY_IDONLY_DONE)
            {
                Application.Current.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Background,
                           new VoidOneDelegate(GetCDTextComplete), true);
            }
            else if (lStatus == _EAlbumStatus.STATUS_NOTIFY_NOTEXIST)
            {
                Application.Current.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Background,
                           new VoidOneDelegate(GetCDTextComplete), false);
            }
            else if (lStatus == _EAlbumStatus.STATUS_NOTIFY_FREEDB_FAIL)
            {
                Application.Current.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Background,
                           new VoidOneDelegate(GetFreeDBComplete), false);
            }
            else if (lStatus == _EAlbumStatus.STATUS_NOTIFY_CANCEL)
            {
                Application.Current.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Background,
                           new VoidDelegate(CloseBusyCursor));
            }
            else if (lStatus == _EAlbumStatus.STATUS_NOTIFY_ERROR)
            {
                Application.Current.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Background,
                           new VoidDelegate(CloseBusyCursor));
            }
        }

        /// <summary>
        /// Ends a failed or cancelled lookup with all rows selected, Exit enabled and the busy
        /// cursor closed; the view must still exist.
        /// </summary>
        private void CloseBusyCursor()
        {
            TraceEx.WriteInfo("Get CDText and FreeDB fail", "ImportAudioDisc");
            this._AudioDiscImportView.AudioListView.SelectAll();
            this._AudioDiscImportView.ImportControlPanel.ExitButton.IsEnabled = true;
            this._appService.BusyCursor.Close();
        }

        /// <summary>
        /// Passes each listed track to the manager's UpdateEnumObject. When the first track has an
        /// album name, that name is copied into the event name box. The filtered name only checks
        /// that something is left after RemoveBadChars; the unfiltered album text is what goes into
        /// the box.
        /// </summary>
        private void UpdateEnumObject()
        {
            TraceEx.WriteInfo("Update Track Info", "ImportAudioDisc");
            foreach (ImportAudioItem item in GetDataModel().MediaItemList)
            {
                GGDeviceIOManager.GetInstance().UpdateEnumObject(item);
            }

            if (this.GetDataModel().MediaItemList.Count > 0)
            {
                ImportAudioItem firstItem = this.GetDataModel().MediaItemList[0] as ImportAudioItem;

                if (firstItem.Album != null && firstItem.Album != string.Empty)
                {
                    string filteredAlbum = RemoveBadChars(firstItem.Album);
                    if (!String.IsNullOrEmpty(filteredAlbum))
                    {
                        this._AudioDiscImportView.NewEventPanel.EventComboBox.Text = firstItem.Album;
                    }
                }
            }
        }

        /// <summary>
        /// Sliding the settings out re-enables the main layout. Sliding them in fills the format
        /// list if it is still empty and disables the layout while the settings are open.
        /// </summary>
        private void SettingsContent_SlideCompleted(bool bSlideIn)
        {

            if (!bSlideIn)
            {
                this._AudioDiscImportView.LayoutRoot.IsEnabled = true;
                return;
            }
            else
            {
                if (GetDataModel().AudioFormatList.Count == 0
                    && GetDataModel().CurrentMediaDevice != null)
                {
                    this.EnumAudioFormat();
                }

                this._AudioDiscImportView.LayoutRoot.IsEnabled = false;
            }

        }

        #endregion
        #region Protected Method
        protected override void InitializeEachDeviceCategory()
        {
            // Asks the manager to load its device plugins for the audio disc category only.
            GGDeviceIOManager.GetInstance()
                              .InitPluginsByDeviceCategory(_EDeviceCategory.CAT_AUDIODISC);
        }
        /// <summary>
        /// Base initialisation runs first, then the view is built and its Loaded and SlideCompleted
        /// events are hooked. The three enumeration events on the singleton stay subscribed until
        /// OnCleanup removes them.
        /// </summary>
        protected override bool InitializeCore()
        {
            base.InitializeCore();

            this._AudioDiscImportView = new AudioDiscImportView();

            this._AudioDiscImportView.SettingsContent.SlideCompleted += SettingsContent_SlideCompleted;
            this._AudioDiscImportView.Loaded += _AudioDiscImportView_Loaded;

            #region Subscribe the RipTool Event.
            GGDeviceIOManager.GetInstance().EnumRipCDItemBegin += new VoidDelegate(AudioDiscImportPlugin_EnumRipCDItemBegin);
            GGDeviceIOManager.GetInstance().EnumRipCDItemNofity += new EnumRipCDItemEventHandler(AudioDiscImportPlugin_EnumRipCDItemNofity);
            GGDeviceIOManager.GetInstance().EnumRipCDItemCompleted += new VoidDelegate(AudioDiscImportPlugin_EnumRipCDItemCompleted);
            #endregion





            return true;
        }
        /// <summary>
        /// Requests a stop and then polls every 10 ms until the manager reports enumeration has
        /// ended. The calling thread blocks meanwhile; on the UI thread, no dispatcher work runs
        /// until the loop ends. The base wait follows.
        /// </summary>
        protected override void WaitProgressingWork()
        {
            if (GGDeviceIOManager.GetInstance().IsEnuming)
            {
                GGDeviceIOManager.GetInstance().SetStopEnumFlag();
            }
            while (true)
            {
                if (!GGDeviceIOManager.GetInstance().IsEnuming)
                {
                    break;
                }
                System.Threading.Thread.Sleep(10);
            }
            base.WaitProgressingWork();
        }

        /// <summary>
        /// Playback is stopped first. All handlers that dereference the view are unhooked before
        /// the view is set to null. Resetting _Loaded lets the next view's Loaded handler run the
        /// full setup again.
        /// </summary>
        protected override void OnCleanup()
        {
            this.StopPlayBack();
            base.OnCleanup();
            this.PluginClearMemory();
            this.UnInstallNewEventPanelSetting();
            this._AudioDiscImportView.SettingsContent.SlideCompleted -= this.SettingsContent_SlideCompleted;
            this._AudioDiscImportView.AudioListView.PreviewMouseLeftButtonDown -= AudioListView_MouseLeftButtonDown;
            this._AudioDiscImportView.ImportControlPanel.ImportButton.Click -= ImportButton_Click;
            this._AudioDiscImportView.ImportControlPanel.ExitButton.Click -= ExitButton_Click;
            this._AudioDiscImportView.AudioListView.SelectionChanged -= AudioListView_SelectionChanged;
            GGDeviceIOManager.GetInstance().EnumRipCDItemNofity -= AudioDiscImportPlugin_EnumRipCDItemNofity;
            GGDeviceIOManager.GetInstance().EnumRipCDItemBegin -= AudioDiscImportPlugin_EnumRipCDItemBegin;
            GGDeviceIOManager.GetInstance().EnumRipCDItemCompleted -= AudioDiscImportPlugin_EnumRipCDItemCompleted;

            // The settings panel exists only if the view was loaded, since InitilialSettingPanel
            // runs from the Loaded handler.
            if (this._settingPanel != null)
            {
                this._settingPanel.QuailtyComboBox.SelectionChanged -= QuailtyComboBox_SelectionChanged;
                this._settingPanel.ArtistNumTraceRadioBtn.Click -= RadioBtn_Click;
                this._settingPanel.AlbumNumTrackRadioBtn.Click -= RadioBtn_Click;
                this._settingPanel.NumTrackRadioBtn.Click -= RadioBtn_Click;
                this._settingPanel.GetCDTEXTCheckBox.Click -= GetCDTEXTCheckBox_Click;
                this._settingPanel.GetFREEDBCheckBox.Click -= GetFREEDBCheckBox_Click;
            }

            this.UnInstallDeviceChangeSetting();
            this.UnInstallDeviceNotify();
            this.ReleaseRipDevice();
            this.RemoveAddImportItemToMLEPanel();
            _ImportStart = false;
            this._AudioDiscImportView = null;
            this._ImportingPlugin = null;
            _Loaded = false;
            ImportHelper.ForceGC();
        }

        protected override void OnExecuteCore()
        {
            if (this._appService != null)
            {

                // Shows the view with a fade transition and the workspace tray visible.
                this._appService.Navigate(this._AudioDiscImportView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Visible);
            }
        }

        public override void Initplugin()
        {
            // After base setup, only the MediaAudioDiscDevice entries of the manager's device list
            // are copied into this model.
            base.Initplugin();

            foreach (MediaDevice item in GGDeviceIOManager.GetInstance().DeviceList)
            {
                if (item is MediaAudioDiscDevice)
                {
                    this.AddDevice(item as MediaAudioDiscDevice);
                }
            }
        }

        /// <summary>
        /// The progress bar is set to the given value and the row selection is cleared before the
        /// model list is emptied. Clearing the selection disables Import through
        /// AudioListView_SelectionChanged. Without a view, only the model is cleared.
        /// </summary>
        protected override void PluginClearMediaItemList(double dbProgressValue)
        {
            if (this._AudioDiscImportView != null)
            {
                this._AudioDiscImportView.ImportControlPanel.EnumProgress.Value = dbProgressValue;
                this._AudioDiscImportView.AudioListView.SelectedItems.Clear();
            }

            GetDataModel().ClearMediaItemList();
        }

        /// <summary>
        /// The empty override means the base refresh behaviour does not run for audio discs.
        /// </summary>
        protected override void RefreshBehavior()
        {

        }

        protected override void ReLayoutView()
        {
            base.ReLayoutView();
            // Applied after the base layout, so automatic import-date folders are turned off for
            // this importer.
            this._AutoCreateImportDateSupport = false;
        }

        /// <summary>
        /// GetDataModel and both data model properties depend on this view model; they fail once
        /// DeleteViewModel has cleared it.
        /// </summary>
        protected override void CreateViewModel()
        {
            this._AudioDiscImportViewModel = new AudioDiscImportViewModel();
        }

        protected override void DeleteViewModel()
        {
            this._AudioDiscImportViewModel = null;
        }

        protected override void DeviceAdded(MediaDevice md)
        {
            // Device notifications are moved onto the UI dispatcher at Send, the highest priority,
            // because the handler changes the bound DeviceList and the combo box.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }

        private void DeviceAdded2(object o)
        {
            MediaAudioDiscDevice md = o as MediaAudioDiscDevice;

            if (md != null)
            {
                this.AddDevice(md);
            }
            // When the list holds exactly one device, for example the first drive plugged in,
            // index 0 is selected, which runs DeviceComboBox_SelectionChanged and starts
            // enumeration.
            if (this.GetDataModel().DeviceList.Count == 1)
            {
                this._AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
            md = null;
        }

        protected override void DeviceRemoved(MediaDevice md)
        {

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }

        private void DeviceRemoved2(object o)
        {
            MediaAudioDiscDevice md = o as MediaAudioDiscDevice;

            if (md == null)
            {
                return;
            }

            // An open settings panel is closed before any device changes.
            if (this._AudioDiscImportView != null && this._AudioDiscImportView.SettingsContent.IsOpen)
            {
                this._AudioDiscImportView.SettingsContent.IsOpen = false;
            }

            if (this.GetDataModel().DeviceList.Contains(md))
            {
                // If the current device is removed while others remain, the selection moves first:
                // index 0 goes to 1, any other index to 0. For example, removing current A from
                // [A, B] selects B at index 1, and after the removal B sits at index 0. Switching
                // while A is still listed keeps both indexes valid. A last remaining device is
                // removed without any selection change.
                if (this.GetDataModel().CurrentMediaDevice == md
                       && this.GetDataModel().DeviceList.Count > 1 && this._AudioDiscImportView != null)
                {
                    if (this.GetDataModel().DeviceList.IndexOf(md) == 0)
                    {
                        this._AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 1;
                    }
                    else
                    {
                        this._AudioDiscImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                    }
                }
                this.GetDataModel().DeviceList.Remove(md);

            }
            md = null;
        }

        #endregion




    }
}
