/*
 * Adapts the capture-to-device base plugin to TV capture cards. It collects capture-card devices
 * from the device manager singleton, opens the selected one for preview, and drives channel, audio
 * language, input source, country and channel-scan settings through GGDeviceIOManager calls.
 * ReLayoutView and InstallPluginMiscSetting create and wire the UI pieces (channel selector,
 * settings panel, pre-setting panel, static TVTableWindow), and UnReLayoutView and
 * UnInstallPluginMiscSetting unwire them in the same pairs. All device state lives in one TV data
 * model reached through the view model. Indexes read from the device are used directly as
 * positions in that model's VideoSource and CountryList, so TVDeviceChangePreSetting must load
 * those lists before any lookup. Scan progress comes in through TVScanNotify and is posted to the
 * UI dispatcher before it touches the model or the table window.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    using Cyrofen.FensaVik.Core;
    using Cyrofen.FensaVik.Create.Authoring;
    using Cyrofen.FensaVik.DeviceIOWrapper;
    using Cyrofen.FensaVik.PluginCommon;
    using Cyrofen.FensaVik.SharedUI;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using UnifiedDeviceIOLib;

    /// <summary>
    /// Registers the class as the capture-card importer. Its title, description and thumbnail come
    /// from resources in the constructor.
    /// </summary>
    [PluginInfo("Import", "2DF016D7-59DF-454e-BDF6-2C9083CB77B5")]
    public class TVImportPlugin : CaptureD2DPlugin
    {
        /// <summary>
        /// Created in CreateViewModel and set to null in DeleteViewModel. All three data-model
        /// property overrides read through it, so none of them can be used outside that window.
        /// </summary>
        private TVImportViewModel _TVImportViewModel;
        /// <summary>
        /// Created in ReLayoutView and set to null in UnReLayoutView. Device and UI callbacks can
        /// run while it is null, which is why most uses check it first.
        /// </summary>
        private ChannelSelectCtrl _ChannelSelectCtrl;

        /// <summary>
        /// Created on the first ReLayoutView and reused later. UnReLayoutView detaches it and drops
        /// it to null.
        /// </summary>
        private TVSettingPanel _TVSettingPanel;
        /// <summary>
        /// Unlike the other panels, it is built lazily by the first ShowPreSettingPannel call, so
        /// it stays null until a device fails to open or a tuner has no channel table.
        /// </summary>
        private PreSettingPanel _PreSettingPanel;

        /// <summary>
        /// Sets the default import folder to the user's videos folder. The thumbnail is loaded
        /// through a component-relative pack URI to an image embedded in the assembly.
        /// </summary>
        public TVImportPlugin()
        {
            this._DefaultImportFolder = EnvironmentHelper.GetMyVideos();
            this._description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_CAPTURECARD");
            this._title = ResourceLoader.LoadString("IMPORTER_CAPTURECARD");
            this._thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromTV.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Appends with no duplicate check. Both GetDevice and DeviceAdded2 feed devices through
        /// here.
        /// </summary>
        public void AddDevice(MediaCaptureCardDevice tvDevice)
        {
            ImportDeviceDataModel.DeviceList.Add(tvDevice);
        }

        /// <summary>
        /// This getter and the next one return the same TVImportDataModel instance, so a value
        /// written through ImportDeviceDataModel is visible through CaptureDeviceDataModel and
        /// through GetTVDataModel.
        /// </summary>
        protected override ImportDeviceDataModel ImportDeviceDataModel
        {
            get
            {
                return this._TVImportViewModel.TVImportDataModel;
            }
        }

        protected override CaptureDeviceDataModel CaptureDeviceDataModel
        {
            get
            {
                return this._TVImportViewModel.TVImportDataModel;
            }
        }

        protected override CaptureDeviceViewModel CaptureDeviceViewModel
        {
            get
            {
                return this._TVImportViewModel;
            }
        }

        /// <summary>
        /// Typed shortcut to the shared model, giving access to the TV-only lists (VideoSource,
        /// AudioSource, CountryList, ChannelList, SupportLanguageList).
        /// </summary>
        private TVImportDataModel GetTVDataModel()
        {
            return this._TVImportViewModel.TVImportDataModel;
        }

        /// <summary>
        /// Analog devices step through the supported audio modes in a cycle. For example, with
        /// three modes and CurrentLanguage 2, the next index 3 equals Count and wraps to 0. The
        /// device is told first, and then the model index is stored. Digital devices let the
        /// manager pick the next language itself.
        /// </summary>
        private void LanguageBt_Click(object sender, RoutedEventArgs e)
        {
            if (this._TVImportViewModel.IsAnalogTV)
            {
                int nextLanguage = this.GetTVDataModel().CurrentLanguage + 1;
                if (nextLanguage == this.GetTVDataModel().SupportLanguageList.Count)
                {
                    nextLanguage = 0;
                }
                GGDeviceIOManager.GetInstance().SetCurrentAnalogTVAudioMode(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, this.GetTVDataModel().SupportLanguageList[nextLanguage]);
                this.GetTVDataModel().CurrentLanguage = nextLanguage;
            }
            else
            {
                GGDeviceIOManager.GetInstance().SwitchDTVLanguage(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            }
        }

        /// <summary>
        /// Moves keyboard focus to the channel selector's plus button on any click in the capture
        /// view. Clicks inside a TextBox, ComboBoxItem or ScrollBar are left alone, so those
        /// controls keep their own focus and input.
        /// </summary>
        private void _CaptureBaseView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Sources that are not UIElements cannot be walked with FindAncestor, so they are
            // ignored.
            if (!(e.OriginalSource is UIElement))
            {
                return;
            }
            FrameworkElement textBox = CommonOperation.FindAncestor(typeof(TextBox), e.OriginalSource as UIElement);
            FrameworkElement comboBoxItem = CommonOperation.FindAncestor(typeof(ComboBoxItem), e.OriginalSource as UIElement);
            FrameworkElement scrollBar = CommonOperation.FindAncestor(typeof(ScrollBar), e.OriginalSource as UIElement);
            if (((textBox != null) && (textBox is TextBox)) || ((comboBoxItem != null) && (comboBoxItem is ComboBoxItem)) || ((scrollBar != null) && (scrollBar is ScrollBar)))
            {
                return;
            }
            if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.PlusBt.Focus();
            }
        }

        /// <summary>
        /// Re-tunes only when the device reports a real channel (-1 is treated as a failed query)
        /// that differs from the requested one. If TVChannelChangeReview's write-back to the
        /// selector's Channel raises this event again, the device already holds that channel, so
        /// the equality test ends the loop.
        /// </summary>
        private void ChannelSelectCtrl_ChannelChanged(int nChannel)
        {
            if (this.ImportDeviceDataModel.CurrentMediaDevice == null)
            {
                return;
            }
            int currentChannel = GGDeviceIOManager.GetInstance().GetTVCurrentChannel(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            if ((currentChannel != -1) && (currentChannel != nChannel))
            {
                this.SetChannelAndLanguage(nChannel);
                this.TVChannelChangeReview();
            }
        }

        /// <summary>
        /// Requires a current device. After tuning, analog devices reload the audio modes the new
        /// channel supports and reset CurrentLanguage to 0, because LanguageBt_Click indexes
        /// SupportLanguageList from that value.
        /// </summary>
        private void SetChannelAndLanguage(int nChannel)
        {
            GGDeviceIOManager.GetInstance().SetTVCurrentChannel(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, nChannel);
            if (this._TVImportViewModel.IsAnalogTV)
            {
                List<_ECapDevTVAnalogAudioMode> analogTVAudioSupport = GGDeviceIOManager.GetInstance().GetAnalogTVAudioSupport(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
                this.GetTVDataModel().SetTVLanguageList(analogTVAudioSupport);
                this.GetTVDataModel().CurrentLanguage = 0;
            }
        }

        /// <summary>
        /// The manager returns an integer, and any nonzero value counts as an existing table.
        /// </summary>
        private bool HasChannelTable()
        {
            if (GGDeviceIOManager.GetInstance().IsTVChannelTableExist(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first call builds the panel, binds its combos to the model lists, hooks its buttons,
        /// and places it at row 1 spanning two rows of SettingsPanelRoot. Later calls only fade the
        /// existing panel in. Either way the channel selector is disabled; NextStepBt_Click or a
        /// successful SetCurrentDevice turn it back on. bIsEnable is false when no device is open.
        /// </summary>
        private void ShowPreSettingPannel(bool bIsEnable)
        {
            if (this._PreSettingPanel == null)
            {
                this._PreSettingPanel = new PreSettingPanel();
                this._PreSettingPanel.InputSourceComboBox.ItemsSource = this.GetTVDataModel().VideoSource;
                this._PreSettingPanel.RegionComboBox.ItemsSource = this.GetTVDataModel().CountryList;
                Grid.SetRow(this._PreSettingPanel, 1);
                Grid.SetRowSpan(this._PreSettingPanel, 2);
                this._CaptureBaseView.SettingsPanelRoot.Children.Add(this._PreSettingPanel);
                // Shares its handler with the settings panel's source combo. The handler compares
                // the sender to tell the two apart.
                this._PreSettingPanel.InputSourceComboBox.SelectionChanged += new SelectionChangedEventHandler(this.InputSourceComboBox_SelectionChanged);
                this._PreSettingPanel.NextStepBt.Click += new RoutedEventHandler(this.NextStepBt_Click);
                this._PreSettingPanel.ExitButton.Click += new RoutedEventHandler(this.ExitButton_Click_for_Capture);
            }
            else
            {
                this._PreSettingPanel.FadeIn();
            }
            if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.IsEnabled = false;
            }
            this._PreSettingPanel.Enable(bIsEnable);
        }

        /// <summary>
        /// Reads COUNTRY_CODE from the machine-wide registry and falls back to code 1 when it is
        /// missing. It returns the position in CountryList, not the code. For example, if the
        /// registry holds 44 and the sixth entry has CountryCode 44, the result is 5. When no entry
        /// matches, the result is 0.
        /// </summary>
        private int GetDefaultCountry()
        {
            object registryCountryCode = this._appService.RegistryService.GetLocalMachineRegistryValue("Preference", "COUNTRY_CODE", null, GGRDomain.FullName);
            int countryCode = (registryCountryCode == null) ? 1 : ((int)registryCountryCode);
            if (registryCountryCode == null)
            {
                Trace.WriteLine("GetDefaultCountry Error", "[MediaImporter][TvImportPlugin][GetDefaultCountry]");
                Trace.WriteLine("GetDefaultCountry Error", "[MediaImporter][TvImportPlugin][GetDefaultCountry]");
            }

            // CountryList must already hold the device's countries (TVDeviceChangePreSetting loads
            // it). Otherwise only the fallback 0 can come back.
            foreach (CountryClass country in this.GetTVDataModel().CountryList)
            {
                if (country.CountryCode == countryCode)
                {
                    return this.GetTVDataModel().CountryList.IndexOf(country);
                }
            }
            return 0;
        }

        /// <summary>
        /// Reloads the video sources, audio sources and country list from the device, and selects
        /// the current sources in the settings panel. It returns true when normal preview can
        /// continue. It returns false when the current input is the tuner and no channel table
        /// exists: then the pre-setting panel is shown with the current source and the default
        /// region, and the device country is changed to that default when it differs.
        /// </summary>
        private bool TVDeviceChangePreSetting()
        {
            List<_ECapDevPhysicalConnectorType> videoSources = GGDeviceIOManager.GetInstance().GetTVVideoInputSrcList(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            GetTVDataModel().SetVideoSource(videoSources);

            int currentVideoSource = GGDeviceIOManager.GetInstance().GetTVCurrentVideoInputSrc(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            if (this._TVSettingPanel != null)
            {
                // Setting SelectedIndex to a new value raises SelectionChanged, which runs
                // InputSourceComboBox_SelectionChanged. That handler sends the same index back to
                // the device and updates the channel selector mode.
                this._TVSettingPanel.InpurtVidoeSourceComboBox.SelectedIndex = currentVideoSource;
            }
            videoSources.Clear();
            videoSources = null;

            List<string> audioSources = GGDeviceIOManager.GetInstance().GetTVAudioInputSrcList(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            this.GetTVDataModel().SetAudioSource(audioSources);

            int currentAudioSource = GGDeviceIOManager.GetInstance().GetTVCurrentAudioInputSrc(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            if (this._TVSettingPanel != null)
            {
                this._TVSettingPanel.InputAudioSourceComboBox.SelectedIndex = currentAudioSource;
            }
            audioSources.Clear();
            audioSources = null;

            List<CountryClass> countries = GGDeviceIOManager.GetInstance().GetTVCountryList(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            this.GetTVDataModel().SetCountryList(countries);
            int currentCountry = GGDeviceIOManager.GetInstance().GetTVCurrentCountry(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            countries.Clear();
            countries = null;

            // The device's current source index is used as a position in VideoSource, so it relies
            // on that list keeping the order returned by GetTVVideoInputSrcList.
            bool bIsTvFlag = this.GetTVDataModel().VideoSource[currentVideoSource].InputVideoSrc == _ECapDevPhysicalConnectorType.ECDPCT_Tuner;
            if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.ChangeInputSourceMode(bIsTvFlag);
            }
            if ((bIsTvFlag) && (!this.HasChannelTable()))
            {
                //No Channel Table Exist
                this.ShowPreSettingPannel(true);
                this._PreSettingPanel.InputSourceComboBox.SelectedIndex = currentVideoSource;
                int defaultCountry = this.GetDefaultCountry();
                // Both values are positions in the same CountryList: one comes from the device and
                // one from GetDefaultCountry. The device is written only when they differ.
                if (currentCountry != defaultCountry)
                {
                    GGDeviceIOManager.GetInstance().SetTVCurrentCountry(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, defaultCountry);
                }
                // RegionComboBox is bound to CountryList, so the list position doubles as the
                // combo index.
                this._PreSettingPanel.RegionComboBox.SelectedIndex = defaultCountry;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Leaves the pre-setting step: switches the view mode back, fades the panel out and
        /// re-enables channel selection. Only a tuner source continues to a scan. Cable versus
        /// antenna and the region are sent through TVScanSetInfo, and then the table window opens
        /// in scan mode.
        /// </summary>
        private void NextStepBt_Click(object sender, RoutedEventArgs e)
        {
            this._CaptureBaseView.ChangeEventDeviceMode(this.IsToEvent);
            this._PreSettingPanel.FadeOut();
            if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.IsEnabled = true;
            }

            if ((this._PreSettingPanel.InputSourceComboBox.SelectedItem as InputVideoSrcClass).InputVideoSrc == _ECapDevPhysicalConnectorType.ECDPCT_Tuner)
            {
                // Comparing to true turns an indeterminate (null) radio state into antenna.
                this.TVScanSetInfo(this._PreSettingPanel.CableRadio.IsChecked == true, this._PreSettingPanel.RegionComboBox.SelectedIndex);
                TVTableWindow.Domodal(this.GetTVDataModel(), true);
            }
        }

        /// <summary>
        /// The channel list is emptied so scan notifications can rebuild it from scratch. When
        /// setting the country fails, no scan starts, so no 100 percent notification will arrive to
        /// re-enable the table window. That is why its UI is re-enabled here next to the error
        /// message.
        /// </summary>
        private void TVScanSetInfo(bool bIsCable, int nSelectCountry)
        {
            this.GetTVDataModel().ChannelList.Clear();
            if (this._TVImportViewModel.IsAnalogTV)
            {
                if (bIsCable)
                {
                    GGDeviceIOManager.GetInstance().SetTVCurrentAnalogInputSignalType(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, _ECapDevTVInputSignalType.ECDES_CABLE);
                }
                else
                {
                    GGDeviceIOManager.GetInstance().SetTVCurrentAnalogInputSignalType(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, _ECapDevTVInputSignalType.ECDES_ANTENNA);
                }
            }
            if (GGDeviceIOManager.GetInstance().SetTVCurrentCountry(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, nSelectCountry))
            {
                GGDeviceIOManager.GetInstance().StartTVAutoScan(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            }
            else
            {
                this._appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SETCOUNTRYERROR"), MessageBoxButton.OK);
                TVTableWindow.EnableTVTableWindowUI(true);
            }
        }

        /// <summary>
        /// Loads the device's stored channels and current channel into the model, then opens the
        /// table window in browse mode (scan flag false).
        /// </summary>
        private void ChannelListBT_Click(object sender, RoutedEventArgs e)
        {
            List<TVChannelInfo> channels = GGDeviceIOManager.GetInstance().GetTVChannelList(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            this.GetTVDataModel().SetTVChannelList(channels);
            channels.Clear();
            channels = null;

            this.GetTVDataModel().CurrentChannel = GGDeviceIOManager.GetInstance().GetTVCurrentChannel(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);

            TVTableWindow.Domodal(this.GetTVDataModel(), false);
        }

        /// <summary>
        /// Serves both the settings panel and the pre-setting panel. Events that only remove a
        /// selection, or items not found in VideoSource, are ignored. The item's position in
        /// VideoSource is sent to the device as the input index. The channel selector, the channel
        /// list button and the pre-setting panel are then switched between tuner and non-tuner
        /// modes.
        /// </summary>
        private void InputSourceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            int nIndex = this.GetTVDataModel().VideoSource.IndexOf(e.AddedItems[0] as InputVideoSrcClass);
            if (nIndex == -1)
            {
                return;
            }
            GGDeviceIOManager.GetInstance().SetTVCurrentVideoInputSrc(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, nIndex);
            bool bIsTvFlag = this.GetTVDataModel().VideoSource[nIndex].InputVideoSrc == _ECapDevPhysicalConnectorType.ECDPCT_Tuner;
            if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.ChangeInputSourceMode(bIsTvFlag);
            }
            if (this._TVSettingPanel != null)
            {
                this._TVSettingPanel.ChannelListBT.IsEnabled = bIsTvFlag;
                // A change from the pre-setting panel is copied into the settings combo. That
                // re-enters this handler with the settings combo as sender, and this test stops
                // the copying there.
                if (sender != this._TVSettingPanel.InpurtVidoeSourceComboBox)
                {
                    this._TVSettingPanel.InpurtVidoeSourceComboBox.SelectedIndex = nIndex;
                }
            }
            if ((bIsTvFlag) && ((this._PreSettingPanel == null) || (this._PreSettingPanel.Visibility == Visibility.Collapsed)))
            {
                this.HasChannelTable();
            }
            if (this._PreSettingPanel != null)
            {
                // Passes the source type together with a digital flag, which is the inverse of
                // IsAnalogTV.
                this._PreSettingPanel.ChangeMode(this.GetTVDataModel().VideoSource[nIndex].InputVideoSrc, !this._TVImportViewModel.IsAnalogTV);
            }
        }

        /// <summary>
        /// A SelectedIndex of -1 (no item) leaves the stored format untouched.
        /// </summary>
        private void VideoFormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._TVSettingPanel.VideoFormatComboBox.SelectedIndex != -1)
            {
                this.CaptureDeviceDataModel.CaptureVideoFormat = (this._TVSettingPanel.VideoFormatComboBox.SelectedItem as CaptureFormatClass).Format;
            }
        }

        /// <summary>
        /// Hardware-encoder analog devices always store quality -1, whatever is picked. Otherwise
        /// the index is stored as is, even -1. CaptureImageQuality is updated only when an item is
        /// selected, so it keeps its previous value on -1.
        /// </summary>
        private void QuailtyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((this.ImportDeviceDataModel.CurrentMediaDevice != null) && this._TVImportViewModel.IsHWEncoderAnalogTV)
            {
                this.CaptureDeviceDataModel.CurrentQuality = -1;
            }
            else
            {
                this.CaptureDeviceDataModel.CurrentQuality = this._TVSettingPanel.QuailtyComboBox.SelectedIndex;
                if (this._TVSettingPanel.QuailtyComboBox.SelectedIndex != -1)
                {
                    this.CaptureDeviceDataModel.CaptureImageQuality = (this._TVSettingPanel.QuailtyComboBox.SelectedItem as QualityClass).Quality;
                }
            }
        }

        /// <summary>
        /// Handles Checked and Unchecked of both ratio buttons. When both are explicitly false, as
        /// InstallPluginMiscSetting sets them, the ratio becomes Unknown and nothing is sent to the
        /// device-to-device side. Otherwise 4:3 wins when checked, any other state gives 16:9, and
        /// the result is forwarded through D2DSetAspectRatio.
        /// </summary>
        private void RatioRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            bool? isChecked = this._TVSettingPanel.Ratio16_9RadioButton.IsChecked;
            if (isChecked.HasValue && !isChecked.Value)
            {
                bool? isChecked4_3 = this._TVSettingPanel.Ratio4_3RadioButton.IsChecked;
                if (isChecked4_3.HasValue && !isChecked4_3.Value)
                {
                    this.CaptureDeviceDataModel.CurrentCaptureRatio = CaptureRatio.AspectRatio_Unknown;
                    return;
                }
            }
            this.CaptureDeviceDataModel.CurrentCaptureRatio = (this._TVSettingPanel.Ratio4_3RadioButton.IsChecked == true) ? CaptureRatio.AspectRatio_4_3 : CaptureRatio.AspectRatio_16_9;
            this.D2DSetAspectRatio();
        }

        /// <summary>
        /// The selected string's position in AudioSource is sent as the device's audio input index.
        /// If two entries are equal strings, IndexOf always resolves to the first one.
        /// </summary>
        private void InputAudioSourceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            int nIndex = this.GetTVDataModel().AudioSource.IndexOf(e.AddedItems[0] as string);
            if (nIndex != -1)
            {
                GGDeviceIOManager.GetInstance().SetTVCurrentAudioInputSrc(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, nIndex);
            }
        }

        /// <summary>
        /// Re-reads the live source and, only for the tuner, the live channel. It then re-applies
        /// that channel through SetChannelAndLanguage (which refreshes the analog language list)
        /// and shows it in the selector. VideoSource must already be loaded so the device index
        /// lands inside it.
        /// </summary>
        private void TVChannelChangeReview()
        {
            int currentVideoSource = GGDeviceIOManager.GetInstance().GetTVCurrentVideoInputSrc(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            if (this.GetTVDataModel().VideoSource[currentVideoSource].InputVideoSrc == _ECapDevPhysicalConnectorType.ECDPCT_Tuner)
            {
                int currentChannel = GGDeviceIOManager.GetInstance().GetTVCurrentChannel(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
                this.SetChannelAndLanguage(currentChannel);
                if (this._ChannelSelectCtrl != null)
                {
                    this._ChannelSelectCtrl.Channel = currentChannel;
                }
            }
        }

        /// <summary>
        /// Runs after SetCurrentDevice has set IsAnalogTV and IsHWEncoderAnalogTV, because both are
        /// read here. Digital devices get the DVB-T format list (the flag is !IsAnalogTV).
        /// </summary>
        private void TVPluginChangeSettingPanel()
        {
            if (this._TVSettingPanel != null)
            {
                this.SetCaptureFormats(!this._TVImportViewModel.IsAnalogTV);
                this._TVSettingPanel.ChangeMode(this._TVImportViewModel.IsAnalogTV, this._TVImportViewModel.IsHWEncoderAnalogTV);
            }
        }

        /// <summary>
        /// May be raised off the UI thread. The arguments are boxed into an array in the order
        /// channel info, channel index, percentage, and BeginInvoke queues the work at Input
        /// priority without waiting.
        /// </summary>
        private void TVImportPlugin_TVScanNotify(TVChannelInfo ChannelInfo, uint nChannelIndex, int lScanPercentage)
        {
            object[] objectArray = new object[] { ChannelInfo, nChannelIndex, lScanPercentage };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(this.TVImportPlugin_TVScanNotify2), objectArray);
        }

        /// <summary>
        /// Runs on the UI thread. Updates are dropped while the table window is closed. Channels
        /// are added only when CanUse is nonzero. At 100 percent the window's UI is re-enabled and
        /// the device's current channel is applied and shown.
        /// </summary>
        private object TVImportPlugin_TVScanNotify2(object[] objectArray)
        {
            if (!TVTableWindow.IsOpened)
            {
                return null;
            }
            int scanPercentage = (int)objectArray[2];
            TVTableWindow.SetProgressValue(scanPercentage);
            TVChannelInfo item = objectArray[0] as TVChannelInfo;
            if (item.CanUse != 0)
            {
                this.GetTVDataModel().ChannelList.Add(item);
            }
            if (scanPercentage == 100)
            {
                TVTableWindow.EnableTVTableWindowUI(true);
                this.TVChannelChangeReview();
            }
            return null;
        }

        /// <summary>
        /// A single button serves both directions. bScan true starts a scan with the chosen signal
        /// type and country index, and false stops the running one.
        /// </summary>
        private void TVTableWindow_ScanButtonClick(object sender, RoutedEventArgs e, bool bScan, bool bCable, int nSelectCountry)
        {
            if (bScan)
            {
                this.TVScanSetInfo(bCable, nSelectCountry);
            }
            else
            {
                GGDeviceIOManager.GetInstance().StopTVAutoScan(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            }
        }

        /// <summary>
        /// A range of 0 to 0 is taken as no channels, and nothing is tuned. Otherwise the model's
        /// current channel is kept when it lies within MinChannel..MaxChannel inclusive, or else
        /// MinChannel is used. For example, with range 2..69 and current channel 70, the set
        /// becomes 2.
        /// </summary>
        private void TVTableWindow_ExitButtonClick(object sender, RoutedEventArgs e)
        {
            TVChannelRange channelRange = GGDeviceIOManager.GetInstance().GetTVChannelRange(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            if ((channelRange.MaxChannel != 0) || (channelRange.MinChannel != 0))
            {
                int currentChannel = this.GetTVDataModel().CurrentChannel;
                if ((currentChannel >= channelRange.MinChannel) && (currentChannel <= channelRange.MaxChannel))
                {
                    this.SetChannelAndLanguage(currentChannel);
                }
                else
                {
                    this.SetChannelAndLanguage(channelRange.MinChannel);
                }
                this.TVChannelChangeReview();
            }
        }

        /// <summary>
        /// The argument is an unboxed bool that means cable. Analog devices switch the signal type
        /// first, so the channel list and current channel reloaded next belong to that type.
        /// Digital devices just reload.
        /// </summary>
        private void TVTableWindow_InputRadioButtonCheck(object o)
        {
            bool bCable = (bool)o;
            this.GetTVDataModel().ChannelList.Clear();
            if (this._TVImportViewModel.IsAnalogTV)
            {
                if (bCable)
                {
                    GGDeviceIOManager.GetInstance().SetTVCurrentAnalogInputSignalType(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, _ECapDevTVInputSignalType.ECDES_CABLE);
                }
                else
                {
                    GGDeviceIOManager.GetInstance().SetTVCurrentAnalogInputSignalType(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, _ECapDevTVInputSignalType.ECDES_ANTENNA);
                }
            }
            List<TVChannelInfo> channels = GGDeviceIOManager.GetInstance().GetTVChannelList(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            this.GetTVDataModel().SetTVChannelList(channels);
            channels.Clear();
            channels = null;

            this.GetTVDataModel().CurrentChannel = GGDeviceIOManager.GetInstance().GetTVCurrentChannel(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
        }

        /// <summary>
        /// Makes the device manager load its plugins for the video-card category only.
        /// </summary>
        protected override void InitializeEachDeviceCategory()
        {
            GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory.ECapVideoCard);
        }

        /// <summary>
        /// A running channel scan is stopped before the base class waits for pending work. The stop
        /// call uses CurrentMediaDevice, so a device must be set whenever IsEnuming is true.
        /// </summary>
        protected override void WaitProgressingWork()
        {
            if (GGDeviceIOManager.GetInstance().IsEnuming)
            {
                GGDeviceIOManager.GetInstance().StopTVAutoScan(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            }
            base.WaitProgressingWork();
        }

        /// <summary>
        /// Filters the manager's full device list, and only capture-card devices reach the data
        /// model.
        /// </summary>
        protected override void GetDevice()
        {
            foreach (MediaDevice device in GGDeviceIOManager.GetInstance().DeviceList)
            {
                if (device is MediaCaptureCardDevice)
                {
                    this.AddDevice(device as MediaCaptureCardDevice);
                }
            }
        }

        /// <summary>
        /// TVTableWindow events are static, so each subscription here keeps this instance alive
        /// until UnInstallPluginMiscSetting removes it. The install and uninstall calls must stay
        /// paired.
        /// </summary>
        protected override void InstallPluginMiscSetting()
        {
            base.InstallPluginMiscSetting();
            this._CaptureBaseView.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this._CaptureBaseView_PreviewMouseLeftButtonDown);
            this._CaptureBaseView.LanguageBt.Click += new RoutedEventHandler(this.LanguageBt_Click);
            GGDeviceIOManager.GetInstance().TVScanNotify += new TVScanNotifyEventHandler(this.TVImportPlugin_TVScanNotify);
            TVTableWindow.ScanButtonClick += new ButtonClickEventHandler(this.TVTableWindow_ScanButtonClick);
            TVTableWindow.ExitButtonClick += new RoutedEventHandler(this.TVTableWindow_ExitButtonClick);
            TVTableWindow.InputRadioButtonCheck += new VoidOneDelegate(this.TVTableWindow_InputRadioButtonCheck);
            // Clearing both ratio buttons leads RatioRadioButton_Checked to store Unknown. That
            // happens with no capture-card device, a digital device or a hardware encoder. Only
            // software-encoded analog devices start at 4:3.
            MediaCaptureCardDevice currentMediaDevice = this.GetTVDataModel().CurrentMediaDevice as MediaCaptureCardDevice;
            if ((currentMediaDevice == null) || !this._TVImportViewModel.IsAnalogTV || currentMediaDevice.IsHWEncoderAnalogTV)
            {
                this._TVSettingPanel.Ratio16_9RadioButton.IsChecked = this._TVSettingPanel.Ratio4_3RadioButton.IsChecked = false;
            }
            else
            {
                this._TVSettingPanel.Ratio4_3RadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Removal with new delegate instances works because delegates compare equal when their
        /// target and method match. Each line mirrors one subscription in InstallPluginMiscSetting.
        /// </summary>
        protected override void UnInstallPluginMiscSetting()
        {
            base.UnInstallPluginMiscSetting();
            this._CaptureBaseView.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(this._CaptureBaseView_PreviewMouseLeftButtonDown);
            this._CaptureBaseView.LanguageBt.Click -= new RoutedEventHandler(this.LanguageBt_Click);
            GGDeviceIOManager.GetInstance().TVScanNotify -= new TVScanNotifyEventHandler(this.TVImportPlugin_TVScanNotify);
            TVTableWindow.ScanButtonClick -= new ButtonClickEventHandler(this.TVTableWindow_ScanButtonClick);
            TVTableWindow.ExitButtonClick -= new RoutedEventHandler(this.TVTableWindow_ExitButtonClick);
            TVTableWindow.InputRadioButtonCheck -= new VoidOneDelegate(this.TVTableWindow_InputRadioButtonCheck);
            TVTableWindow.CloseDialog();
        }

        /// <summary>
        /// The busy cursor is closed before the no-device warning is shown.
        /// </summary>
        protected override void TVShowNoDeviceMsgBox()
        {
            this._appService.BusyCursor.Close();
            this._appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_TV"), MessageBoxButton.OK);
        }

        /// <summary>
        /// Switching devices first closes settings, stops a scan or other pending work, and clears
        /// the model. A device counts as open only when both the driver opens and preview starts;
        /// &amp;&amp; skips preview when opening fails. A failed device with no DeviceIODevice is
        /// removed and the method returns early, skipping control enabling and the D2D update.
        /// Opened devices set their analog and encoder flags before the settings panel reads them.
        /// </summary>
        protected override void SetCurrentDevice(MediaCaptureDevice captureDevice)
        {
            Trace.WriteLine("SetCurrentDevice Begin------------------------------------------------------------", "CaptureDevice");

            this.CloseSettingsPanel();
            this.WaitProgressingWork();
            this.CapturePluginClearDataModel(true, false);
            this.ImportDeviceDataModel.CurrentMediaDevice = captureDevice;
            int nRet = 0;
            if (captureDevice != null)
            {
                // The preview is given the view's native window handle as an int before the driver
                // opens.
                GGDeviceIOManager.GetInstance().SetCapturePreviewWindow(captureDevice.DeviceIODevice, this._CaptureBaseView.CaptureSceneHandle.Handle.ToInt32());
                captureDevice.OpenDeviceSuccess = GGDeviceIOManager.GetInstance().OpenCaptureDriver(captureDevice.DeviceIODevice, 1) && GGDeviceIOManager.GetInstance().CaptureDoPreview(captureDevice.DeviceIODevice, 1);
                if (!captureDevice.OpenDeviceSuccess)
                {
                    this.ShowPreSettingPannel(false);
                    //IF NO Devices
                    if (captureDevice.DeviceIODevice == null)
                    {

                        // DeviceList is changed here, and the return skips EnableCaptureControls
                        // and D2DSetActiveDevice for this device.
                        this.ImportDeviceDataModel.DeviceList.Remove(captureDevice);
                        return;
                    }
                }
                else
                {
                    //IS Open Driver Succeed
                    this._TVImportViewModel.IsAnalogTV = captureDevice.DeviceType == _EDeviceType.ECapAnalog;

                    // Nonzero from the manager means the analog card encodes in hardware.
                    nRet = GGDeviceIOManager.GetInstance().IsHWEncoderAnalogTV(captureDevice.DeviceIODevice);
                    this._TVImportViewModel.IsHWEncoderAnalogTV = nRet != 0;
                    TVPluginChangeSettingPanel();
                    // When this returns false, the pre-setting panel stays up for channel setup,
                    // and the view mode and channel review wait for NextStepBt_Click.
                    if (this.TVDeviceChangePreSetting())
                    {
                        this._CaptureBaseView.ChangeEventDeviceMode(this.IsToEvent);
                        if ((this._PreSettingPanel != null) && (this._PreSettingPanel.Visibility != Visibility.Collapsed))
                        {
                            this._PreSettingPanel.FadeOut();
                            if (this._ChannelSelectCtrl != null)
                            {
                                this._ChannelSelectCtrl.IsEnabled = true;
                            }
                        }
                        this.TVChannelChangeReview();
                    }
                }
            }
            else
            {
                this.ShowPreSettingPannel(false);
            }
            // Controls are enabled only for a device that opened, so a null or failed device
            // leaves them off.
            this.EnableCaptureControls((captureDevice != null) && captureDevice.OpenDeviceSuccess);
            this.D2DSetActiveDevice(captureDevice);
            captureDevice = null;
            Trace.WriteLine("SetCurrentDevice End------------------------------------------------------------", "CaptureDevice");
        }

        /// <summary>
        /// The channel selector follows the same enabled state as the base capture controls.
        /// </summary>
        protected override void EnableCaptureControls(bool bIsEnabled)
        {
            base.EnableCaptureControls(bIsEnabled);
            if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.IsEnabled = bIsEnabled;
            }
        }

        /// <summary>
        /// Does nothing without a view or an active capture.
        /// </summary>
        protected override void CheckCaptureEndTime(uint h, uint m, uint s)
        {
            if ((this._CaptureBaseView == null) || !GGDeviceIOManager.GetInstance().IsCapturing)
            {
                return;
            }
            if (this.IsToEvent)
            {
                // When importing to a folder, the free space on the drive that holds the import
                // folder is checked on every time tick. If it drops below _MinCaptureFreeSpace,
                // ContinueCapture is handed the time and the end-time check below is skipped for
                // this tick.
                DriveInfo info = new DriveInfo(Directory.GetDirectoryRoot(this.ImportDeviceDataModel.ImportFolder));
                if (info.TotalFreeSpace < this._MinCaptureFreeSpace)
                {
                    this.ContinueCapture(h, m, s);
                    return;
                }
            }
            if ((h != 0) || (m != 0))
            {
                // Converts the elapsed capture time to seconds. For
                // example, 1h 2m 5s gives 3600 + 120 + 5 = 3725. Nothing here runs until at least
                // a minute has passed, because h and m must not both be zero.
                uint elapsedSeconds = ((h * 3600) + (m * 60)) + s;
                // Only the hour and minute of the end time count, and 0 means no limit. For
                // example, an end time of 1h 30m is 5400 seconds, and capture stops on the first
                // tick where elapsed time exceeds 5400.
                uint endTimeSeconds = (this.CaptureDeviceDataModel.HourEndTime * 3600) + (this.CaptureDeviceDataModel.MinEndTime * 60);
                if ((elapsedSeconds > endTimeSeconds) && (endTimeSeconds != 0))
                {
                    // Stops capturing. In device mode the capture button is then disabled.
                    this.ExecuteCaptureVideoBT(false);
                    if (this.IsToDevice)
                    {
                        this._CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// In device mode this only disables the channel selector; re-enabling there is left to
        /// other paths. The D2D helper then decides the settings panel state. Otherwise the
        /// selector follows the flag.
        /// </summary>
        protected override void EnableUIForCaptureVideo(bool bIsEnabled)
        {
            base.EnableUIForCaptureVideo(bIsEnabled);
            if (this.IsToDevice)
            {
                if (!bIsEnabled)
                {
                    this._ChannelSelectCtrl.IsEnabled = bIsEnabled;
                }
                this.D2DEnableUIForCaptureVideo(bIsEnabled);
            }
            else if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.IsEnabled = bIsEnabled;
            }
        }

        /// <summary>
        /// Device mode first clamps the selector to the device's maximum duration. The other mode
        /// writes each spinner's current value back through SetValue. Either way the final spinner
        /// values are copied into the model for CheckCaptureEndTime.
        /// </summary>
        protected override void SetCaptureEndTime()
        {
            if (this.IsToDevice)
            {
                this.D2DSetCaptureEndTime();
            }
            else
            {
                this._ChannelSelectCtrl.HourSelect.SetValue(this._ChannelSelectCtrl.HourSelect.Value);
                this._ChannelSelectCtrl.MinSelect.SetValue(this._ChannelSelectCtrl.MinSelect.Value);
            }
            this.CaptureDeviceDataModel.HourEndTime = (uint)this._ChannelSelectCtrl.HourSelect.Value;
            this.CaptureDeviceDataModel.MinEndTime = (uint)this._ChannelSelectCtrl.MinSelect.Value;
        }

        /// <summary>
        /// Setting the returned index on the combo raises VideoFormatComboBox_SelectionChanged,
        /// which stores that format in the model.
        /// </summary>
        protected override int SetCaptureFormats(bool bIsDVBT)
        {
            int formatIndex = base.SetCaptureFormats(bIsDVBT);
            this._TVSettingPanel.VideoFormatComboBox.SelectedIndex = formatIndex;
            return formatIndex;
        }

        /// <summary>
        /// Only an open device on the tuner input is decided here. A country whose TV system is PAL
        /// gives 50 fps, and any other system gives 60 fps. Both device indexes are used directly
        /// as positions in the model lists.
        /// </summary>
        public override _ECapDevTimeBase GetCaptureDeviceTimeBase()
        {
            MediaCaptureDevice currentMediaDevice = this.ImportDeviceDataModel.CurrentMediaDevice as MediaCaptureDevice;
            if ((currentMediaDevice != null) && currentMediaDevice.OpenDeviceSuccess)
            {
                int currentVideoSource = GGDeviceIOManager.GetInstance().GetTVCurrentVideoInputSrc(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
                if (this.GetTVDataModel().VideoSource[currentVideoSource].InputVideoSrc == _ECapDevPhysicalConnectorType.ECDPCT_Tuner)
                {
                    int currentCountry = GGDeviceIOManager.GetInstance().GetTVCurrentCountry(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
                    if (this.GetTVDataModel().CountryList[currentCountry].TVSystem != _ECapDevTVSystem.ECDTSS_PAL)
                    {
                        return _ECapDevTimeBase.ECDTB_60fps;
                    }
                    return _ECapDevTimeBase.ECDTB_50fps;
                }
            }
            return base.GetCaptureDeviceTimeBase();
        }

        /// <summary>
        /// Hardware-encoder and digital devices report their own frame size. Software analog
        /// devices, or no device, use the base result.
        /// </summary>
        public override CaptureResolution GetCaptureDeviceResolution()
        {
            if (this.ImportDeviceDataModel.CurrentMediaDevice != null)
            {
                if (this._TVImportViewModel.IsHWEncoderAnalogTV || !this._TVImportViewModel.IsAnalogTV)
                {
                    return GGDeviceIOManager.GetInstance().GetVideoFrameSize(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
                }
            }
            return base.GetCaptureDeviceResolution();
        }

        /// <summary>
        /// Hardware-encoder and digital devices always report 4:3. Software analog devices use the
        /// base ratio when one was chosen, and fall back to 4:3 when it is Unknown.
        /// </summary>
        public override CaptureRatio GetCaptureDeviceRatio()
        {
            if (this._TVImportViewModel.IsHWEncoderAnalogTV || !this._TVImportViewModel.IsAnalogTV)
            {
                return CaptureRatio.AspectRatio_4_3;
            }
            if (this.CaptureDeviceDataModel.CurrentCaptureRatio != CaptureRatio.AspectRatio_Unknown)
            {
                return base.GetCaptureDeviceRatio();
            }
            return CaptureRatio.AspectRatio_4_3;
        }

        /// <summary>
        /// Needs a current device on the hardware or digital path, because the bit rate is read
        /// from it.
        /// </summary>
        public override uint GetCaptureDeviceBitRate()
        {
            if (this._TVImportViewModel.IsHWEncoderAnalogTV || !this._TVImportViewModel.IsAnalogTV)
            {
                return GGDeviceIOManager.GetInstance().GetVideoFormatBitRate(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            }
            return base.GetCaptureDeviceBitRate();
        }

        /// <summary>
        /// NativeStreams always uses the device's own format bit rate, whatever the device type.
        /// </summary>
        public override uint GetCaptureDeviceBitRate(CaptureQuality captureQuality)
        {
            if (captureQuality == CaptureQuality.NativeStreams)
            {
                return GGDeviceIOManager.GetInstance().GetVideoFormatBitRate(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            }
            return base.GetCaptureDeviceBitRate(captureQuality);
        }

        /// <summary>
        /// Device arrival can be reported off the UI thread. The call is queued at Send, the
        /// highest dispatcher priority, but still returns without waiting.
        /// </summary>
        protected override void DeviceAdded(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(this.DeviceAdded2), md);
        }

        /// <summary>
        /// Non-card devices are not added, but the count check still runs. Once the list holds
        /// exactly one device, the device combo selects it.
        /// </summary>
        private void DeviceAdded2(object o)
        {
            MediaCaptureCardDevice item = o as MediaCaptureCardDevice;
            if (item != null)
            {
                this.AddDevice(item);
            }
            if (this.ImportDeviceDataModel.DeviceList.Count == 1)
            {
                this._CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
            item = null;
        }

        /// <summary>
        /// Queued to the UI thread at Send priority, as DeviceAdded is.
        /// </summary>
        protected override void DeviceRemoved(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(this.DeviceRemoved2), md);
        }

        /// <summary>
        /// Only capture-card devices are passed to the base removal behaviour.
        /// </summary>
        private void DeviceRemoved2(object o)
        {
            MediaCaptureCardDevice item = o as MediaCaptureCardDevice;
            if (item != null)
            {
                DeviceRemoveBehavior(item);
                item = null;
            }
        }

        /// <summary>
        /// Adds the TV-specific parts to the base capture view. The channel selector starts
        /// disabled until a device opens (see EnableCaptureControls). Handlers are attached before
        /// the initial SelectedIndex and IsChecked writes, so those writes raise the handlers and
        /// seed the model with the first format, the first quality and a 4:3 ratio.
        /// </summary>
        protected override void ReLayoutView()
        {
            base.ReLayoutView();
            this._CaptureBaseView.PluginTB.Text = ResourceLoader.LoadString("IMPORTER_CAPTURE");
            this._CaptureBaseView.LanguageBt.Visibility = Visibility.Visible;
            if (this._ChannelSelectCtrl == null)
            {
                this._ChannelSelectCtrl = new ChannelSelectCtrl();
            }
            this._ChannelSelectCtrl.IsEnabled = false;
            this._ChannelSelectCtrl.ChannelChanged += new ChannelChangedEventHandler(this.ChannelSelectCtrl_ChannelChanged);
            this.AddValueChangedNotify();

            Grid.SetRowSpan(this._ChannelSelectCtrl, 1);
            this._CaptureBaseView.CaptureGrid.Children.Add(this._ChannelSelectCtrl);
            if (this._TVSettingPanel == null)
            {
                this._TVSettingPanel = new TVSettingPanel();
            }
            this._TVSettingPanel.InpurtVidoeSourceComboBox.ItemsSource = this.GetTVDataModel().VideoSource;
            this._TVSettingPanel.InpurtVidoeSourceComboBox.SelectionChanged += new SelectionChangedEventHandler(this.InputSourceComboBox_SelectionChanged);
            this._TVSettingPanel.InputAudioSourceComboBox.ItemsSource = this.GetTVDataModel().AudioSource;
            this._TVSettingPanel.InputAudioSourceComboBox.SelectionChanged += new SelectionChangedEventHandler(this.InputAudioSourceComboBox_SelectionChanged);
            this._TVSettingPanel.VideoFormatComboBox.ItemsSource = this.CaptureDeviceDataModel.VideoFormatList;
            this._TVSettingPanel.VideoFormatComboBox.SelectionChanged += new SelectionChangedEventHandler(this.VideoFormatComboBox_SelectionChanged);
            this._TVSettingPanel.VideoFormatComboBox.SelectedIndex = 0;
            this._TVSettingPanel.QuailtyComboBox.ItemsSource = this.CaptureDeviceDataModel.QualityList;
            this._TVSettingPanel.QuailtyComboBox.SelectionChanged += new SelectionChangedEventHandler(this.QuailtyComboBox_SelectionChanged);
            this._TVSettingPanel.QuailtyComboBox.SelectedIndex = 0;
            this._TVSettingPanel.Ratio4_3RadioButton.Checked += new RoutedEventHandler(this.RatioRadioButton_Checked);
            this._TVSettingPanel.Ratio4_3RadioButton.Unchecked += new RoutedEventHandler(this.RatioRadioButton_Checked);
            this._TVSettingPanel.Ratio16_9RadioButton.Checked += new RoutedEventHandler(this.RatioRadioButton_Checked);
            this._TVSettingPanel.Ratio16_9RadioButton.Unchecked += new RoutedEventHandler(this.RatioRadioButton_Checked);
            // Raises Checked, so RatioRadioButton_Checked stores 4:3 and forwards it to the D2D
            // side.
            this._TVSettingPanel.Ratio4_3RadioButton.IsChecked = true;
            this._TVSettingPanel.ChannelListBT.Click += new RoutedEventHandler(this.ChannelListBT_Click);
            this._CaptureBaseView.SettingsPanel.SetContent(this._TVSettingPanel);
        }

        /// <summary>
        /// Undoes ReLayoutView and also tears down the pre-setting panel. All three fields are
        /// nulled, so the next ReLayoutView and ShowPreSettingPannel build fresh controls.
        /// </summary>
        protected override void UnReLayoutView()
        {
            if (this._ChannelSelectCtrl != null)
            {
                this._ChannelSelectCtrl.RemoveEventHanlder();
                this._ChannelSelectCtrl.ChannelChanged -= new ChannelChangedEventHandler(this.ChannelSelectCtrl_ChannelChanged);
                this.RemoveValueChangedNotify();
                this._CaptureBaseView.CaptureGrid.Children.Remove(this._ChannelSelectCtrl);
            }
            this._ChannelSelectCtrl = null;
            if (this._TVSettingPanel != null)
            {
                this._TVSettingPanel.InpurtVidoeSourceComboBox.ItemsSource = null;
                this._TVSettingPanel.InpurtVidoeSourceComboBox.SelectionChanged -= new SelectionChangedEventHandler(this.InputSourceComboBox_SelectionChanged);
                this._TVSettingPanel.QuailtyComboBox.ItemsSource = null;
                this._TVSettingPanel.QuailtyComboBox.SelectionChanged -= new SelectionChangedEventHandler(this.QuailtyComboBox_SelectionChanged);
                this._TVSettingPanel.VideoFormatComboBox.ItemsSource = null;
                this._TVSettingPanel.VideoFormatComboBox.SelectionChanged -= new SelectionChangedEventHandler(this.VideoFormatComboBox_SelectionChanged);
                this._TVSettingPanel.InputAudioSourceComboBox.ItemsSource = null;
                this._TVSettingPanel.InputAudioSourceComboBox.SelectionChanged -= new SelectionChangedEventHandler(this.InputAudioSourceComboBox_SelectionChanged);
                this._TVSettingPanel.Ratio4_3RadioButton.Checked -= new RoutedEventHandler(this.RatioRadioButton_Checked);
                this._TVSettingPanel.Ratio4_3RadioButton.Unchecked -= new RoutedEventHandler(this.RatioRadioButton_Checked);
                this._TVSettingPanel.Ratio16_9RadioButton.Checked -= new RoutedEventHandler(this.RatioRadioButton_Checked);
                this._TVSettingPanel.Ratio16_9RadioButton.Unchecked -= new RoutedEventHandler(this.RatioRadioButton_Checked);
                this._TVSettingPanel.ChannelListBT.Click -= new RoutedEventHandler(this.ChannelListBT_Click);
                this._CaptureBaseView.SettingsPanel.RemoveContent(this._TVSettingPanel);
            }
            this._TVSettingPanel = null;
            if (this._PreSettingPanel != null)
            {
                this._PreSettingPanel.InputSourceComboBox.ItemsSource = null;
                this._PreSettingPanel.RegionComboBox.ItemsSource = null;
                this._PreSettingPanel.InputSourceComboBox.SelectionChanged -= new SelectionChangedEventHandler(this.InputSourceComboBox_SelectionChanged);
                this._PreSettingPanel.NextStepBt.Click -= new RoutedEventHandler(this.NextStepBt_Click);
                this._PreSettingPanel.ExitButton.Click -= new RoutedEventHandler(this.ExitButton_Click_for_Capture);
                this._CaptureBaseView.SettingsPanelRoot.Children.Remove(this._PreSettingPanel);
            }
            this._PreSettingPanel = null;
        }

        /// <summary>
        /// Hardware-encoder and digital devices store -1 instead of a quality index, matching
        /// QuailtyComboBox_SelectionChanged for hardware encoders.
        /// </summary>
        protected override void SetCaptureQuality()
        {
            if (this._TVImportViewModel.IsHWEncoderAnalogTV || !this._TVImportViewModel.IsAnalogTV)
            {
                this.CaptureDeviceDataModel.CurrentQuality = -1;
            }
            else
            {
                this.CaptureDeviceDataModel.CurrentQuality = this._TVSettingPanel.QuailtyComboBox.SelectedIndex;
            }
        }

        protected override void CreateViewModel()
        {
            this._TVImportViewModel = new TVImportViewModel();
        }

        protected override void DeleteViewModel()
        {
            this._TVImportViewModel = null;
        }

        /// <summary>
        /// Raised by either spinner. It always reports the full hour and minute pair with zero
        /// seconds, and it does nothing before layout or after teardown.
        /// </summary>
        private void Select_ValueChanged(int Value)
        {
            if ((this._ChannelSelectCtrl != null) && (this._CaptureBaseView != null))
            {
                this.RecordTimeChanged(this._ChannelSelectCtrl.HourSelect.Value, this._ChannelSelectCtrl.MinSelect.Value, 0);
            }
        }

        /// <summary>
        /// In device mode, cards that report no hardware encoder have quality forced to the first
        /// entry and locked. In the other mode those cards get the quality combo back, and the
        /// format choice is shown for DVD with an unknown ratio.
        /// </summary>
        protected override void optionPanelUIChange()
        {
            base.optionPanelUIChange();
            if (this.IsToDevice)
            {
                if ((this.ImportDeviceDataModel.CurrentMediaDevice != null) && (GGDeviceIOManager.GetInstance().IsHWEncoderAnalogTV(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice) == 0))
                {
                    this._TVSettingPanel.QuailtyComboBox.SelectedIndex = 0;
                    this._TVSettingPanel.QuailtyComboBox.IsEnabled = false;
                }
            }
            else if (this.ImportDeviceDataModel.CurrentMediaDevice != null)
            {
                if (GGDeviceIOManager.GetInstance().IsHWEncoderAnalogTV(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice) == 0)
                {
                    this._TVSettingPanel.QuailtyComboBox.IsEnabled = true;
                }
                this.ShowVideoFormat(true, BurnFormat.DVD, CaptureRatio.AspectRatio_Unknown);
            }
        }

        /// <summary>
        /// Without a D2D model nothing is checked. A TV system mismatch asks Yes/No, and No aborts.
        /// A failed capture pre-check shows the workspace warning and aborts.
        /// </summary>
        protected override bool PreCheckingForD2D()
        {
            if (base.D2DDataModel != null)
            {
                if (!this.D2DDataModel.preCheckingTVSystem())
                {
                    MessageBoxResult result = this._appService.MessageBox.Show("TV System is inconsist, continue?", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.No)
                    {
                        return false;
                    }
                }
                if (!base.D2DDataModel.preCheckingForCapture())
                {
                    this._appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_WORKINGSPCE"));
                    return false;
                }
                return true;
            }
            return true;
        }

        protected override void ShowVideoFormat(bool bShowVideoFormat, BurnFormat burnFormat, CaptureRatio captureRatio)
        {
            this._TVSettingPanel.ShowVideoFormat(bShowVideoFormat, burnFormat, captureRatio);
        }

        private void AddValueChangedNotify()
        {
            this._ChannelSelectCtrl.HourSelect.ValueChanged += new ValueChangedEventHandler(this.Select_ValueChanged);
            this._ChannelSelectCtrl.MinSelect.ValueChanged += new ValueChangedEventHandler(this.Select_ValueChanged);
        }

        private void RemoveValueChangedNotify()
        {
            this._ChannelSelectCtrl.HourSelect.ValueChanged -= new ValueChangedEventHandler(this.Select_ValueChanged);
            this._ChannelSelectCtrl.MinSelect.ValueChanged -= new ValueChangedEventHandler(this.Select_ValueChanged);
        }

        /// <summary>
        /// Forwards to the base aspect-ratio update.
        /// </summary>
        private void D2DSetAspectRatio()
        {
            this.ChangeD2DAspectRatio();
        }

        /// <summary>
        /// Nothing happens for a null device. A DeviceIODevice that is not an
        /// IDeviceIOCaptureDevice is passed on as null.
        /// </summary>
        private void D2DSetActiveDevice(MediaCaptureDevice captureDevice)
        {
            if (captureDevice != null)
            {
                base.D2DSetActiveDevice(captureDevice.DeviceIODevice as IDeviceIOCaptureDevice);
            }
        }

        /// <summary>
        /// On-the-fly mode disables the manual exit button and application exit; nothing here turns
        /// them back on. The settings panel follows bIsEnabled only while the D2D status is Ready
        /// or Waiting, and is disabled in every other status.
        /// </summary>
        private void D2DEnableUIForCaptureVideo(bool bIsEnabled)
        {
            if (base.D2DDataModel != null)
            {
                if (this.D2DDataModel.isOnTheFly())
                {
                    this._CaptureBaseView.ManulModeExitButton.IsEnabled = false;
                    this._appService.HeaderController.AllowsExitApp = false;
                }
                if ((this.D2DDataModel.dtdStatus != D2DDataModel.DTDStatus.Ready) && (this.D2DDataModel.dtdStatus != D2DDataModel.DTDStatus.Waiting))
                {
                    this._CaptureBaseView.SettingsPanel.IsEnabled = false;
                }
                else
                {
                    this._CaptureBaseView.SettingsPanel.IsEnabled = bIsEnabled;
                }
            }
        }

        /// <summary>
        /// When the requested duration is zero or above the maximum, the maximum is split into
        /// whole hours and minutes, and leftover seconds are dropped. For example, a maximum of
        /// 7290 seconds gives 2 hours (7200), then 90 seconds gives 1 minute, and 30 seconds are
        /// lost. Valid requests are left unchanged.
        /// </summary>
        private void D2DSetCaptureEndTime()
        {
            if (this.IsToDevice)
            {
                long maxCaptureDuration = this.D2DDataModel.MaxCaptureDuration;
                long requestedSeconds = (this._ChannelSelectCtrl.HourSelect.Value * 3600) + (this._ChannelSelectCtrl.MinSelect.Value * 60);
                if ((requestedSeconds == 0L) || (requestedSeconds > maxCaptureDuration))
                {
                    int hours = (int)(maxCaptureDuration / 3600L);
                    maxCaptureDuration -= 3600 * hours;
                    int minutes = (int)(maxCaptureDuration / 60L);
                    this._ChannelSelectCtrl.HourSelect.SetValue(hours);
                    this._ChannelSelectCtrl.MinSelect.SetValue(minutes);
                }
            }
        }
    }
}
