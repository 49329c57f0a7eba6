/*
 * Runs a capture-device import screen. It builds the capture view, connects its buttons, keys and
 * volume sliders and the device I/O manager's notifications, and removes all of these again in
 * OnCleanup. The plugin moves between a capture mode and a preview mode. In capture mode the
 * chosen device's driver is open and its preview is drawn from a Direct3D surface; in preview mode
 * the driver is closed and a captured tray item is shown. A click on the video button passes
 * folder, disk and device checks before recording starts. Device notifications are posted to the
 * UI dispatcher, which updates the timecode, adds finished files to the tray and can restart a
 * recording when free space runs low.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using Cyrofen.FensaVik;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.SharedUI;
using Cyrofen.FensaVik.VolumeControl;

using ResourcesLibrary;

using UnifiedDeviceIOLib;


namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class CaptureImportPlugin : DeviceImportPlugin
    {
        /// <summary>
        /// Created in InitializeCore and set back to null at the end of OnCleanup, so dispatcher
        /// callbacks that can arrive later check it before touching the UI.
        /// </summary>
        protected CaptureBaseView _CaptureBaseView = null;
        /// <summary>
        /// True while the device driver is open and previewing, false while a tray item is shown in
        /// the preview panel. Only ChangeCaptureOrPreviewMode changes it, and OnCleanup resets it
        /// to true.
        /// </summary>
        protected bool _IsCaptureMode = true;
        /// <summary>
        /// The timecode already recorded before the current segment, in hours, minutes and seconds.
        /// CaptureDeviceImportPlugin_CaptureVideoNotify2 adds it to the device's elapsed time, so a
        /// continued recording keeps counting from where the previous segment stopped.
        /// </summary>
        protected uint _PreviousCapturedHour = 0;
        protected uint _PreviousCapturedMin = 0;
        protected uint _PreviousCapturedSec = 0;
        /// <summary>
        /// Set by ContinueCapture when a recording is stopped for low free space. The completion
        /// handler then presses the video button again, and CaptureBT_Click skips
        /// StartCapturePreWork while the flag is set.
        /// </summary>
        protected bool _ContinueCaptureFlag = false;
        protected bool _StartCaptureFlag = false;

        /// <summary>
        /// Descriptors used to watch IsMouseOver on the two volume panels. They are kept so that
        /// OnCleanup can remove exactly the handlers added in _CaptureBaseView_Loaded.
        /// </summary>
        private PropertyDescriptor _PreviewVolumeIsMouseOver = null;
        private PropertyDescriptor _VolumeIsMouseOver = null;

        /// <summary>
        /// False until the first successful capture setup after loading. While it is false,
        /// CaptureBT_Click clears the cached import folder and size and runs the folder setup
        /// again; later clicks reuse the folder.
        /// </summary>
        protected bool _HasBeenCaptured = false;

        /// <summary>
        /// Holds the Direct3D surface COM object reported by the device. _D3DSurfacePtr holds an
        /// IUnknown pointer taken from it with Marshal.GetIUnknownForObject, which adds a
        /// reference, so every replaced or cleared pointer is balanced with Marshal.Release.
        /// </summary>
        protected Object _D3DSurfaceObj = null;

        /// <summary>
        /// 490 * 1024 * 1024 = 513,802,240 bytes.
        /// </summary>
        protected long _MinCaptureFreeSpace = ((long)490 * 1024 * 1024); //apply 490 MB
        /// <summary>
        /// When true, a new recording starts its timecode at zero. ContinueCapture sets it to false
        /// for one restart, and CaptureBT_Click sets it back to true once it has been used.
        /// </summary>
        protected bool _ResetCaptureTimeCode = true;

        protected uint _BestSize = 1048576;
        protected uint _BetterSize = 786432;
        protected uint _GoodSize = 524288;
       
        protected uint _DVAVISize = 3639296;
        protected IntPtr _D3DSurfacePtr = IntPtr.Zero;

        public CaptureImportPlugin()
        { }

        /// <summary>
        /// Gives the base class the view it shows for this import. The value is null before
        /// InitializeCore and after OnCleanup.
        /// </summary>
        protected override System.Windows.UIElement ImportDeviceView
        {
            get { return _CaptureBaseView; }
        }

        /// <summary>
        /// Returns null here. Most methods below call members of the view model and data model
        /// without a null check, so a subclass has to supply both or those calls throw
        /// NullReferenceException.
        /// </summary>
        protected virtual CaptureDeviceViewModel CaptureDeviceViewModel
        {
            get { return null; }
        }

        protected virtual CaptureDeviceDataModel CaptureDeviceDataModel
        {
            get { return null; }
        }

        #region ImportPlugin Functions

        /// <summary>
        /// Only creates the view and subscribes to its Loaded and settings-slide events here; all
        /// other wiring waits for _CaptureBaseView_Loaded.
        /// </summary>
        protected override bool InitializeCore()
        {
            base.InitializeCore();

            // AC3 audio is turned on when either of the two audio-encode features reports ON
            // status and off otherwise. Without the feature service the data model's setting is
            // left as it was.
            if (_appService.PASMService != null)
            {
                ePASM_FEATURE_STATUS audioEncodeDolby2ChStatus;
                _appService.PASMService.FindFeatureStatus("PU_AudioEnc_Dolby2Ch", out audioEncodeDolby2ChStatus);
                ePASM_FEATURE_STATUS audioEncodeAC36ChStatus;
                _appService.PASMService.FindFeatureStatus("PU_AudioEnc_AC36Ch", out audioEncodeAC36ChStatus);
                if (ePASM_FEATURE_STATUS.PASM_FEATURE_ON_STATUS == audioEncodeDolby2ChStatus || ePASM_FEATURE_STATUS.PASM_FEATURE_ON_STATUS == audioEncodeAC36ChStatus)
                {
                    CaptureDeviceDataModel.UseAC3AudioCodec = true;
                }
                else
                {
                    CaptureDeviceDataModel.UseAC3AudioCodec = false;
                }
            }

            _CaptureBaseView = new CaptureBaseView();
            _CaptureBaseView.SettingsPanel.SlideCompleted += new SlideCompletedEventHandler(_CaptureBaseView_SlideCompleted);
            _CaptureBaseView.Loaded += new RoutedEventHandler(_CaptureBaseView_Loaded);

            return true;
        }

        /// <summary>
        /// Runs once per view. The _Loaded guard and the handler's removal of itself stop a second
        /// Loaded from attaching every handler twice, and OnCleanup clears _Loaded so a new view
        /// can run this again. Each subscription made here is removed in OnCleanup with the same
        /// handler methods.
        /// </summary>
        private void _CaptureBaseView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_Loaded || _CaptureBaseView == null)
                return;

            _Loaded = true;

            _CaptureBaseView.Loaded -= new RoutedEventHandler(_CaptureBaseView_Loaded);

            // Keys are caught on the main window's preview event, so Escape, the arrow keys and
            // Delete reach this plugin before the focused control handles them.
            Application.Current.MainWindow.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown_For_Capture);

            // Library catalog changes are watched so that tray thumbnails refresh when the library
            // reports one of the captured files.
            _appService.MediaLibrary.MediaCatalogChanged +=new MediaCatalog(MediaLibrary_MediaCatalogChanged);

            SetEventView();

            ReLayoutView();

            // The tray shows the data model's capture items directly, so adding to or removing
            // from CaptureItems updates the tray without further code.
            _CaptureBaseView.MediaTray.ItemsSource = CaptureDeviceDataModel.CaptureItems;

            InstallNewEventPanelSetting(_CaptureBaseView.NewEventPanel);

            _CaptureBaseView.PreviewPanel.BackCaptureBT.Click += new RoutedEventHandler(BackCaptureModeBT_Click);
            _CaptureBaseView.ManulModeExitButton.Click += new RoutedEventHandler(ExitButton_Click_for_Capture);
            _CaptureBaseView.AutoModeExitButton.Click += new RoutedEventHandler(ExitButton_Click_for_Capture);
            _CaptureBaseView.CapturePanel.CaptureVideoBT.Click += new RoutedEventHandler(CaptureBT_Click);
            _CaptureBaseView.CapturePanel.CaptureImageBT.Click += new RoutedEventHandler(CaptureBT_Click);
            _CaptureBaseView.CapturePanel.PreviewButton.Click += new RoutedEventHandler(PreviewButton_Click);
            _CaptureBaseView.PreviewPanel.NextItemBT.Click += new RoutedEventHandler(ChangePreviewItemBT_Click);
            _CaptureBaseView.PreviewPanel.PreItemBT.Click += new RoutedEventHandler(ChangePreviewItemBT_Click);
            _CaptureBaseView.MediaTray.SelectionChanged += new SelectionChangedEventHandler(MediaTray_SelectionChanged);
            _CaptureBaseView.VolumeControlSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(VolumeControlSlider_ValueChanged);
            _CaptureBaseView.PreviewPanel.VolumeControlSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(VolumeControlSlider_ValueChanged);
            _CaptureBaseView.FullScrennBt.Click += new RoutedEventHandler(FullScrennBt_Click);

            // The device manager is a single shared instance. Its notification handlers do not
            // touch the view themselves; they post their work to the UI dispatcher.
            GGDeviceIOManager.GetInstance().D3DNotify += new D3DNotifyEventHandler(CaptureDeviceImportPlugin_D3DNotify);
            GGDeviceIOManager.GetInstance().CaptureCompletedNotify += new CaptureCompletedNotifyEvnetHandler(CaptureDeviceImportPlugin_CaptureCompletedNotify);
            GGDeviceIOManager.GetInstance().CaptureVideoNotify += new CaptureVideoNotifyEventHandler(CaptureDeviceImportPlugin_CaptureVideoNotify);

            // DeleteButton.ButtonClick and FullScreenWindow.WindowClose are raised at type level,
            // so these handlers see every delete button and the full-screen window. OnCleanup
            // removes them, otherwise the shared events would keep this plugin reachable.
            DeleteButton.ButtonClick += new DeleteButtonEventHandler(DeleteButton_ButtonClick);
            FullScreenWindow.WindowClose += new FullScreenWindowCloseEventHandler(FullScreenWindow_WindowClose);
            //
            //to display the preview volum control
            //
            _PreviewVolumeIsMouseOver = TypeDescriptor.GetProperties(_CaptureBaseView.PreviewPanel.VolumeStackPanel)["IsMouseOver"];
            // A value-changed handler on IsMouseOver shows or hides the preview volume slider as
            // the mouse enters or leaves its panel.
            _PreviewVolumeIsMouseOver.AddValueChanged(_CaptureBaseView.PreviewPanel.VolumeStackPanel, OnPreviewVolumeIsMouseOverChanged);

            _VolumeIsMouseOver = TypeDescriptor.GetProperties(_CaptureBaseView.VolumeStackPanel)["IsMouseOver"];
            _VolumeIsMouseOver.AddValueChanged(_CaptureBaseView.VolumeStackPanel, OnVolumeIsMouseOverChanged);

            // Binds the enabled state of the next, previous and preview buttons to the tray's item
            // count and selection.
            InstallPreviewControlButtonBinding();  //Next/Pre Button in the preview panel


            // The device combo handler is attached before a device is selected, so this initial
            // selection already runs SetCurrentDevice and opens the chosen device's driver and
            // preview.
            InstallDeviceChangeSetting();

            // Turns off the screen saver and ties the two volume sliders together;
            // UnInstallPluginMiscSetting undoes the screen-saver change.
            InstallPluginMiscSetting();

            InstallDeviceNotify();

            InstallCommandBindings();

            // The busy cursor is closed only after all wiring is done.
            _appService.BusyCursor.Close();
        }


        /// <summary>
        /// Refreshes the thumbnail of the tray item whose file the library reported. The reported
        /// path is normalised with Path.GetFullPath and compared without regard to case. Only the
        /// first match is updated, and reports for files not in the tray change nothing.
        /// </summary>
        private void MediaLibrary_MediaCatalogChanged(MediaCatalogEventType eType, string bstrFileUri, int lMediaEventId, int lMediaId, int lCurrentNum, int lTotalNum)
        {
            bstrFileUri = Path.GetFullPath(bstrFileUri);
            foreach (ImportCaptureItem captureItem in CaptureDeviceDataModel.CaptureItems){
                if (captureItem.FileName.Equals(bstrFileUri, StringComparison.InvariantCultureIgnoreCase)){
                    captureItem.UpdateThumbnail();
                    break;
                }
            }
        }

        /// <summary>
        /// Escape is always marked handled, so it goes no further while this handler is attached.
        /// The other keys act only in preview mode.
        /// </summary>
        private void MainWindow_PreviewKeyDown_For_Capture(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape){
                e.Handled = true;
            }

            // Right and Left step through the tray and are marked handled. Delete asks before
            // deleting the selected item and leaves the key unhandled.
            if (!_IsCaptureMode){
                if (e.Key == Key.Right || e.Key == Key.Left){
                    ChangePreviewItem(e.Key == Key.Right);
                    e.Handled = true;
                }else if (e.Key == Key.Delete){
                    if (_CaptureBaseView == null || _CaptureBaseView.MediaTray.SelectedItem == null)
                        return;

                    DeleteCaptureItem(_CaptureBaseView.MediaTray.SelectedItem as ImportCaptureItem);
                }
            }
        }


        /// <summary>
        /// Finds the tray row holding the clicked button by walking up to its ListBoxItem, and
        /// deletes the item bound to that row.
        /// </summary>
        private void DeleteButton_ButtonClick(DeleteButton deleteButton)
        {
            // A button outside a list box row, or a row whose data is not an ImportCaptureItem,
            // leads to a null item, which DeleteCaptureItem ignores.
            ListBoxItem listBoxItem = CommonOperation.FindAncestor(typeof(ListBoxItem), deleteButton) as ListBoxItem;
            if (listBoxItem != null){
                ImportCaptureItem captureItem = listBoxItem.DataContext as ImportCaptureItem;
                DeleteCaptureItem(captureItem);
            }
            listBoxItem = null;
        }

        /// <summary>
        /// A change in the device combo switches devices through SetCurrentDevice. A null
        /// selection, as when the list is emptied, stops any recording and leaves the capture
        /// controls disabled.
        /// </summary>
        private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MediaCaptureDevice captureDevice = _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedItem as MediaCaptureDevice;
            SetCurrentDevice(captureDevice);
        }


        /// <summary>
        /// Selecting a tray item switches to preview mode. A null selection returns early, which
        /// lets BackCaptureModeBT_Click and the clear methods empty the selection without leaving
        /// capture mode.
        /// </summary>
        private void MediaTray_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_CaptureBaseView == null || _CaptureBaseView.MediaTray.SelectedItem == null)
                return;

            ImportCaptureItem item = _CaptureBaseView.MediaTray.SelectedItem as ImportCaptureItem;
            if (item == null)
                return;

            // Any running recording is stopped and the DV monitor hook stopped before
            // ChangeCaptureOrPreviewMode closes the driver and frees the Direct3D surface.
            WaitStopCaptureItem();
            DVStopMonitor();
            ChangeCaptureOrPreviewMode(false);
            _CaptureBaseView.PreviewPanel.Open(item);
        }

        /// <summary>
        /// The layout root is disabled while the settings panel is slid in and enabled again when
        /// it slides out.
        /// </summary>
        private void _CaptureBaseView_SlideCompleted(bool bSlideIn)
        {
            _CaptureBaseView.LayoutRoot.IsEnabled = !bSlideIn;
        }

        /// <summary>
        /// Both the main and the preview slider report here. The two-way binding from
        /// InstallPluginMiscSetting keeps their values equal. The cast truncates, so 37.9 sets the
        /// mixer to 37.
        /// </summary>
        void VolumeControlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            CMixerControl.uvSetVolume((int)e.NewValue);
        }

        /// <summary>
        /// Shared by the video and the image button, and the sender tells which. For video, a click
        /// while recording stops it. Otherwise the folder, disk and device setup runs, and then
        /// either recording starts or the failure action resets the button. For images only the
        /// setup runs here; WPF runs the button's command after its Click handlers, and that
        /// command does the capture.
        /// </summary>
        private void CaptureBT_Click(object sender, RoutedEventArgs e)
        {
            // The manual grid stays disabled until the click is handled. It is re-enabled at
            // COMMON, by StopCaptureVideo, or by the first progress notification after a recording
            // starts.
            _CaptureBaseView.ManualModeGrid.IsEnabled = false;

            Boolean bIsCapturingVideo = (sender == _CaptureBaseView.CapturePanel.CaptureVideoBT);
            if (bIsCapturingVideo){
                // StopCaptureVideo returns true when it stopped a recording or a subclass asked to
                // stop, and then this click is only a stop.
                if (StopCaptureVideo())
                    return; 
            }

            // The folder type is chosen in this order: TV plugin gives recorded TV, webcam plugin
            // gives pictures, and any other plugin gives videos.
            FolderType folderType = FolderType.Videos;
            if (this is TVImportPlugin)
            {
                folderType = FolderType.RecordedTV;
            }
            else if (this is WebcamImportPlugin)
            {
                folderType = FolderType.Pictures;
            }

            ConfirmSelectedEvent();

            bool bIsUseVideoFolder = false;

            ExtraWorkForStartCapture();

            // When the folder setup fails, control jumps straight to COMMON. That path only
            // re-enables the grid and does not run CaptureVideoPreWorkFailedAction.
            if (!_HasBeenCaptured)
            {
                //Clear the cache
                ImportDeviceDataModel.ImportFolder = string.Empty;
                _UnMonitorFolder = string.Empty;
                ImportDeviceDataModel.ImportTotalSize = 0;
                if (!ImportPreWorkFolderSetting(folderType, _CaptureBaseView.NewEventPanel.SpecificFolder, ref bIsUseVideoFolder))
                    goto COMMON;
            }

            //
            //prepare for io base driver of d2d
            //
            if (!bIsCapturingVideo || CheckHasEnoughSpaceDisk(_MinImportSize, bIsUseVideoFolder,folderType))
            {
                // Disk space is checked only for video, so an image click goes straight to
                // D2DImportCheck. Once that check passes, the event panel switches to display mode
                // and the chosen import path is saved.
                if (D2DImportCheck()){
                    D2DSetTempImportFolder();
                    D2DPluginSetD2DDataModel();

                    _CaptureBaseView.NewEventPanel.PresentMode = PresentMode.Display;

                    // The import folder is removed from library monitoring while capture writes
                    // into it. CaptureDeviceImportPlugin_CaptureCompletedNotify2 and
                    // StopCaptureVideo add it back, and an empty string means nothing was removed.
                    _UnMonitorFolder = GetUnMonitorFolder(ImportDeviceDataModel.ImportFolder);
                    if (_UnMonitorFolder != string.Empty)
                        _appService.MediaLibrary.UnMonitorFolder(_UnMonitorFolder);

                    SetSpecificImportPathToRegistry();

                    // From here on the folder choice is kept for later clicks, and the earlier
                    // failure mark is cleared.
                    _HasBeenCaptured = true;
                    ImportDeviceDataModel.ImportPreWorkFailed = false;

                    // For an image the work here ends after setup. The capture itself is done by
                    // the button's command.
                    if (!bIsCapturingVideo)
                        goto COMMON;

                    // The timecode restarts at zero unless ContinueCapture asked to keep it. In
                    // that case only the flag is restored, so the next new recording starts at
                    // zero again.
                    if (_ResetCaptureTimeCode) //In full device mode, _ResetCaptureTimeCode is true
                    {
                        _PreviousCapturedHour = 0;
                        _PreviousCapturedMin = 0;
                        _PreviousCapturedSec = 0;
                    }
                    else
                    {
                        _ResetCaptureTimeCode = true;
                    }

                    // The DV monitor hook is stopped here; StopCaptureVideo starts it again.
                    DVStopMonitor();
                    
                    SetCaptureTimeBase();
                    SetCaptureEndTime();

                    //
                    //prepare for IOBaseDriver
                    //
                    if (PreCheckingForCaptureVideo())
                    {
                        // A continued recording skips StartCapturePreWork. On success the method
                        // returns with the grid still disabled, and exiting the application stays
                        // blocked until StopCaptureVideo allows it again. StopCaptureVideo does
                        // that only when IsToEvent is set.
                        if (_ContinueCaptureFlag || StartCapturePreWork())
                        {
                            _appService.HeaderController.AllowsExitApp = false;

                            _CaptureBaseView.CapturePanel.CaptureVideoBT.ToolTip = ResourceLoader.LoadString("IMPORTER_ACTION_STOPRECORD");
                            _CaptureBaseView.CapturePanel.ShowRecordContent();

                            EnableUIForCaptureVideo(false);

                            SetCaptureQuality();
                            _StartCaptureFlag = true;
                            return;
                        }
                    }
                }
            }

            //进入到这里必定是中间出现了错误，导致_CaptureVideoBT不能被选中
            CaptureVideoPreWorkFailedAction();
            // COMMON is reached after an image setup, a failed folder setup, or a failed check
            // followed by the failure action. Each of these paths re-enables the grid.
            COMMON:
            _CaptureBaseView.ManualModeGrid.IsEnabled = true;
        }

        /// <summary>
        /// Opens the newest capture in preview. Selecting the last tray item fires
        /// MediaTray_SelectionChanged, which does the mode switch; with 4 items, index 3 is
        /// selected. An empty tray does nothing.
        /// </summary>
        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            int iCount = CaptureDeviceDataModel.CaptureItems.Count;
            if (iCount == 0)
                return;

            _CaptureBaseView.MediaTray.SelectedIndex = iCount - 1;
            _CaptureBaseView.MediaTray.ScrollIntoView(CaptureDeviceDataModel.CaptureItems[iCount - 1]);
        }

        private void BackCaptureModeBT_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection is ignored by MediaTray_SelectionChanged. It also means a
            // later click on the same item counts as a new selection and opens preview again.
            _CaptureBaseView.MediaTray.SelectedItem = null;
            ChangeCaptureOrPreviewMode(true);
            DVStartMonitor();
        }

        /// <summary>
        /// The next button steps forward. Any other sender, which is the previous button, steps
        /// back.
        /// </summary>
        private void ChangePreviewItemBT_Click(object sender, RoutedEventArgs e)
        {
            ChangePreviewItem(sender == _CaptureBaseView.PreviewPanel.NextItemBT);
        }

        /// <summary>
        /// The scene grid is detached from its host before FullScreenWindow.Domodal shows it,
        /// because a WPF element can have only one parent. FullScreenWindow_WindowClose puts it
        /// back.
        /// </summary>
        private void FullScrennBt_Click(object sender, RoutedEventArgs e)
        {
            _CaptureBaseView.CaptureSceneHost.Content = null;
            FullScreenWindow.Domodal(_CaptureBaseView.CaptureSceneGrid, false);
        }

        /// <summary>
        /// Puts the content back where it came from. In capture mode that is the scene grid; in
        /// preview mode it is the preview content grid, and the preview panel is then told that
        /// full screen has closed.
        /// </summary>
        private void FullScreenWindow_WindowClose()
        {
            if (_IsCaptureMode){
                _CaptureBaseView.CaptureSceneHost.Content = _CaptureBaseView.CaptureSceneGrid;
            }else{
                _CaptureBaseView.PreviewPanel.PreviewContentPanel.Content = _CaptureBaseView.PreviewPanel.PreivewContentGrid;
                _CaptureBaseView.PreviewPanel.FullScreenClosed();
            }
        }

        /// <summary>
        /// Entering the preview panel's volume area re-reads the mixer volume.
        /// </summary>
        private void OnPreviewVolumeIsMouseOverChanged(object sender, EventArgs e)
        {
            // Now, you can check to see if the StackPanel's value for IsMouseOver has
            // changed to true (i.e., the mouse moved over the StackPanel).
            if (_CaptureBaseView.PreviewPanel.VolumeStackPanel.IsMouseOver)
            {
                // The mixer value is written to the main slider. The two-way binding carries it to
                // the preview slider that is being shown.
                _CaptureBaseView.VolumeControlSlider.Value = CMixerControl.uvGetVolume();
                _CaptureBaseView.PreviewPanel.VolumeControlSlider.Visibility = Visibility.Visible;
            }
            else
            {
                _CaptureBaseView.PreviewPanel.VolumeControlSlider.Visibility = Visibility.Hidden;
            }

        }
        /// <summary>
        /// Each time the mouse enters the panel the slider is refreshed from the mixer, so a volume
        /// change made elsewhere shows before the slider appears.
        /// </summary>
        private void OnVolumeIsMouseOverChanged(object sender, EventArgs e)
        {
            // Now, you can check to see if the StackPanel's value for IsMouseOver has
            // changed to true (i.e., the mouse moved over the StackPanel).
            if (_CaptureBaseView.VolumeStackPanel.IsMouseOver){
                _CaptureBaseView.VolumeControlSlider.Value = CMixerControl.uvGetVolume();
                _CaptureBaseView.VolumeControlSlider.Visibility = Visibility.Visible;
            }else{
                _CaptureBaseView.VolumeControlSlider.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region Device Event
        /// <summary>
        /// Completion callback from the device manager. Only a completed status is passed on.
        /// </summary>
        private void CaptureDeviceImportPlugin_CaptureCompletedNotify(string[] strFileNames, int nFileCount, _EStillImageCaptureStatus captureStatus, _EFileMediaType mediaType)
        {
            if (_EStillImageCaptureStatus.ST_CAPTURED_COMPLETE == captureStatus)
            {
                Object[] objectArray = { strFileNames, nFileCount, mediaType };
                // File names, count and media type are packed into an array and posted to the UI
                // dispatcher at Input priority. CaptureDeviceImportPlugin_CaptureCompletedNotify2
                // unpacks them by position.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(CaptureDeviceImportPlugin_CaptureCompletedNotify2), objectArray);
            }
        }

        /// <summary>
        /// Runs on the UI thread after a capture ends and does nothing once OnCleanup has cleared
        /// the view. It adds the new files to the tray unless the import goes to a device, adds the
        /// import folder back to library monitoring, runs the stop hook and, after a low-space
        /// stop, starts the next segment.
        /// </summary>
        private Object CaptureDeviceImportPlugin_CaptureCompletedNotify2(Object[] objectArray)
        {
            if (_CaptureBaseView==null)
                return null;

            // Each non-null file name becomes a tray item with the reported media type. The tray
            // then scrolls to the last item, and the same names are passed to AddImportItemToMLE.
            if (!IsToDevice)
            {
                String[] strFileNames = (String[])objectArray[0];
                _EFileMediaType mediaType = (_EFileMediaType)objectArray[2];

                foreach (String fileName in strFileNames)
                {
                    if(fileName!=null)
                        CaptureDeviceDataModel.CaptureItems.Add(new ImportCaptureItem(fileName, mediaType, _appService));
                }

                //Scroll to selected item
                int iCount = CaptureDeviceDataModel.CaptureItems.Count;
                _CaptureBaseView.MediaTray.ScrollIntoView(CaptureDeviceDataModel.CaptureItems[iCount - 1]);
                AddImportItemToMLE(strFileNames);
            }
    
            // This pairs with the UnMonitorFolder call in CaptureBT_Click.
            if (_UnMonitorFolder != string.Empty)
                _appService.MediaLibrary.MonitorFolder(_UnMonitorFolder);

            ExtraWorkForStopCapture();
            // The flag is cleared only after ExecuteCaptureVideoBT returns. The Click it raises
            // runs CaptureBT_Click synchronously, and that handler reads the flag to skip
            // StartCapturePreWork.
            if (_ContinueCaptureFlag){
                ExecuteCaptureVideoBT(true);
                _ContinueCaptureFlag = false;
            }
            return null;
        }


        /// <summary>
        /// Progress callback. Only the elapsed milliseconds and the status are passed on, posted to
        /// the UI thread at Input priority.
        /// </summary>
        private void CaptureDeviceImportPlugin_CaptureVideoNotify(_CAP_DEV_CAPTURING_STATUS_ capturingStatus, _ECapDevCaptureStatus captureStatus) 
        {
            Object[] objectArray = { capturingStatus.dwCurrentTimeElapsedMS, captureStatus };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(CaptureDeviceImportPlugin_CaptureVideoNotify2), objectArray);
        }

        /// <summary>
        /// Turns each progress report into an on-screen timecode and then checks free space. An
        /// abort that a subclass hook claims ends the handling early.
        /// </summary>
        private Object CaptureDeviceImportPlugin_CaptureVideoNotify2(Object[] objectArray)
        {
            if (_CaptureBaseView == null)
                return null;

            // This re-enables the grid that CaptureBT_Click left disabled when recording started.
            _CaptureBaseView.ManualModeGrid.IsEnabled = true;

            _ECapDevCaptureStatus captureStatus = (_ECapDevCaptureStatus)objectArray[1];

            // A finish status is only logged. An abort status goes to CaptureAbortFunction, and
            // when that returns true neither the timecode nor the space check runs.
            if (_ECapDevCaptureStatus.TDD_CAPTURE_FINISH == captureStatus){
                Debug.WriteLine("Capture End Succeed", "[MediaImporter][CaptureDeviceImportPlugin]");
            }else if (_ECapDevCaptureStatus.TDD_CAPTURE_ABORT == captureStatus){
                //the capture is abort by the tv class
                if (CaptureAbortFunction()){
                    Trace.WriteLine("Capture Abort by Stop Device", "[MediaImporter][CaptureDeviceImportPlugin]");
                    return null;
                }
            }
            
            // Example: an earlier segment of 0:59:30 is 3570 seconds. An elapsed time of 45,500 ms
            // adds 45 seconds, because the integer division drops 500 ms, for a total of 3615.
            // That gives h = 1, leaves 15 seconds, and so m = 0 and s = 15.
            uint elapsedMS = (uint)objectArray[0];
            
            uint previousSeconds = _PreviousCapturedHour * 3600 + _PreviousCapturedMin * 60 + _PreviousCapturedSec;//s
            uint totalSeconds = elapsedMS / 1000;
            totalSeconds += previousSeconds;//s

            uint h = totalSeconds / 3600;
            totalSeconds -= h * 3600;
            uint m = totalSeconds / 60;
            uint s = totalSeconds % 60;

            // A FAT32 4 GB abort is handed to CaptureFAT324GAbortFunction together with the total
            // time. When the hook returns true, the timecode is not updated.
            if (_ECapDevCaptureStatus.TDD_CAPTURE_FAT32_4G_ABORT == captureStatus && CaptureFAT324GAbortFunction(h, m, s))
            {
                Trace.WriteLine("Capture Abort by Fat32 4G", "[MediaImporter][CaptureDeviceImportPlugin]");
                return null;
            }

            // The timecode shown is the total over all segments, not only the current one.
            SetCaptureTimeCode(h, m, s);

            // Every progress report also checks free space, which can stop the recording and queue
            // a continued one.
            CheckCaptureEndTime(h, m, s);

            return null;
        }

        /// <summary>
        /// Posts the enabling or disabling of the whole layout root to the UI thread. The argument
        /// has to be a boxed bool, and nothing happens once the view is gone.
        /// </summary>
        private void CaptureImportPlugin_NotifyEnableUI(Object o)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(delegate(Object bEnable)
                {
                    if (_CaptureBaseView != null)
                        _CaptureBaseView.LayoutRoot.IsEnabled = (bool)bEnable;
                }), o);
        }


        /// <summary>
        /// Direct3D callback from the device manager. A surface event replaces the stored surface:
        /// the old pointer's reference is released before a new IUnknown pointer is taken, and a
        /// null surface leaves the pointer at zero. The view is then updated on the UI thread at
        /// Send priority, the highest the dispatcher has. Errors are reported through ImportHelper
        /// and are not passed back to the caller.
        /// </summary>
        private void CaptureDeviceImportPlugin_D3DNotify(_ECapDevD3DImageEventType nCode, object varValue1, object varValue2)
        {
            try
            {
                if (_ECapDevD3DImageEventType.CDD_GET_D3DIMAGESURFACE == nCode)
                {
                    _D3DSurfaceObj = varValue1;

                    // Releasing the previous pointer first keeps exactly one added reference on
                    // whichever surface is current.
                    if (_D3DSurfacePtr != IntPtr.Zero)
                    {
                        Marshal.Release(_D3DSurfacePtr);
                    }

                    if (_D3DSurfaceObj != null)
                    {
                        _D3DSurfacePtr = Marshal.GetIUnknownForObject(_D3DSurfaceObj);
                    }
                    else
                    {
                        _D3DSurfacePtr = IntPtr.Zero;
                    }

                    // The new pointer is given to the view on the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidDelegate(SetD3DImage));
                }
                else
                {
                    // Any other event code only asks the view to redraw the surface it already
                    // has.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidDelegate(UpdateD3DImage));
                }
            }
            catch (Exception ex)
            {
                ImportHelper.ShowExceptionMessage(ex, "Capture D3DNotify Error", "[MediaImporter][CaptureImportPlugin][D3DNotify]");
            }
        }

        /// <summary>
        /// Hands the current surface pointer, which may be zero, to the view's image. It runs on
        /// the UI thread through the dispatcher.
        /// </summary>
        protected virtual void SetD3DImage()
        {
            Trace.WriteLine("SetD3DImage Begin","Capture Device");
            if(_CaptureBaseView!=null)
                _CaptureBaseView.CaptureD3DImage.SetD3DImage(_D3DSurfacePtr);
            Trace.WriteLine("SetD3DImage End", "Capture Device");
        }

        /// <summary>
        /// Redraws the current surface, as long as the view still exists.
        /// </summary>
        protected virtual void UpdateD3DImage()
        {
            if (_CaptureBaseView != null)
                _CaptureBaseView.CaptureD3DImage.UpdateD3DImage();
        }

        /// <summary>
        /// Needs a live view; callers run it before OnCleanup drops the view.
        /// </summary>
        protected virtual void ClearD3DImage()
        {
            // The view's image is cleared first, so it no longer uses the surface when the COM
            // object is released and the IUnknown reference dropped. Both fields end at null or
            // zero, so a second call releases nothing.
            _CaptureBaseView.CaptureD3DImage.ClearD3DImage();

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

        #region abstract function 
        /// <summary>
        /// Stops any recording and then closes the driver only in capture mode; in preview mode
        /// ChangeCaptureOrPreviewMode has already closed it.
        /// </summary>
        protected override void WaitProgressingWork()
        {
            WaitStopCaptureItem();

            if (_IsCaptureMode)
            {
                CloseDrive();
            }
        }

        /// <summary>
        /// While a recording blocks application exit, a busy message is shown and the abort is
        /// dropped once the box returns OK. Otherwise cleanup runs before the base abort steps and
        /// the abort notification.
        /// </summary>
        public override void Abort()
        {

            if (!_appService.HeaderController.AllowsExitApp)
            {
                if (ShowMessageBoxWithCheck(ResourceLoader.LoadString("IMPORTER_ACTION_CURRENT_BUSY"), MessageBoxButton.OK) == MessageBoxResult.OK)
                    return;
            }


            OnCleanup();
            OnAbortCore();
            OnNotifyAborted();
        }

        #region Overrides of PluginBase

        /// <summary>
        /// Undoes _CaptureBaseView_Loaded. Removing a handler with a new delegate instance works
        /// because removal matches the target object and method. ClearD3DImage runs while the view
        /// still exists. The capture state fields go back to their start values, the command
        /// bindings are cleared, the view is dropped and _Loaded is reset, so the next Loaded wires
        /// everything again.
        /// </summary>
        protected override void OnCleanup()
        {
            Trace.WriteLine("OnCleanup End------------------------------------------------------------","CatpureDevice");
            base.OnCleanup();

            PluginClearMemory();

            _CaptureBaseView.SettingsPanel.SlideCompleted -= new SlideCompletedEventHandler(_CaptureBaseView_SlideCompleted);

            // Removal matches the subscriptions made in _CaptureBaseView_Loaded one for one. A
            // handler left on a shared event would keep this plugin reachable after cleanup.
            Application.Current.MainWindow.PreviewKeyDown -= new KeyEventHandler(MainWindow_PreviewKeyDown_For_Capture);

            _appService.MediaLibrary.MediaCatalogChanged -= new MediaCatalog(MediaLibrary_MediaCatalogChanged);

            UnReLayoutView();

            _CaptureBaseView.MediaTray.ItemsSource = null;

            UnInstallNewEventPanelSetting();

            _CaptureBaseView.PreviewPanel.BackCaptureBT.Click -= new RoutedEventHandler(BackCaptureModeBT_Click);
            _CaptureBaseView.ManulModeExitButton.Click -= new RoutedEventHandler(ExitButton_Click_for_Capture);
            _CaptureBaseView.AutoModeExitButton.Click -= new RoutedEventHandler(ExitButton_Click_for_Capture);
            _CaptureBaseView.CapturePanel.CaptureVideoBT.Click -= new RoutedEventHandler(CaptureBT_Click);
            _CaptureBaseView.CapturePanel.CaptureImageBT.Click -= new RoutedEventHandler(CaptureBT_Click);
            _CaptureBaseView.CapturePanel.PreviewButton.Click -= new RoutedEventHandler(PreviewButton_Click);
            _CaptureBaseView.PreviewPanel.NextItemBT.Click -= new RoutedEventHandler(ChangePreviewItemBT_Click);
            _CaptureBaseView.PreviewPanel.PreItemBT.Click -= new RoutedEventHandler(ChangePreviewItemBT_Click);
            _CaptureBaseView.MediaTray.SelectionChanged -= new SelectionChangedEventHandler(MediaTray_SelectionChanged);
            _CaptureBaseView.VolumeControlSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(VolumeControlSlider_ValueChanged);
            _CaptureBaseView.PreviewPanel.VolumeControlSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(VolumeControlSlider_ValueChanged);
            _CaptureBaseView.FullScrennBt.Click -= new RoutedEventHandler(FullScrennBt_Click);

            // Unsubscribing from the shared device manager stops further notifications from being
            // posted for this plugin.
            GGDeviceIOManager.GetInstance().D3DNotify -= new D3DNotifyEventHandler(CaptureDeviceImportPlugin_D3DNotify);
            GGDeviceIOManager.GetInstance().CaptureCompletedNotify -= new CaptureCompletedNotifyEvnetHandler(CaptureDeviceImportPlugin_CaptureCompletedNotify);
            GGDeviceIOManager.GetInstance().CaptureVideoNotify -= new CaptureVideoNotifyEventHandler(CaptureDeviceImportPlugin_CaptureVideoNotify);

            DeleteButton.ButtonClick -= new DeleteButtonEventHandler(DeleteButton_ButtonClick);
            FullScreenWindow.WindowClose -= new FullScreenWindowCloseEventHandler(FullScreenWindow_WindowClose);

            // The null checks cover a cleanup that runs before Loaded created the descriptors.
            if (_PreviewVolumeIsMouseOver != null)
            {
                _PreviewVolumeIsMouseOver.RemoveValueChanged(_CaptureBaseView.PreviewPanel.VolumeStackPanel, OnPreviewVolumeIsMouseOverChanged);
            }
            _PreviewVolumeIsMouseOver = null;

            if (_VolumeIsMouseOver != null)
            {
                _VolumeIsMouseOver.RemoveValueChanged(_CaptureBaseView.VolumeStackPanel, OnVolumeIsMouseOverChanged);
            }
            _VolumeIsMouseOver = null;

            UnInstallPreviewControlButtonBinding();

            Trace.WriteLine("ClearD3D Begin------------------------------------------------------------", "CatpureDevice");
            ClearD3DImage();
            Trace.WriteLine("ClearD3D End------------------------------------------------------------", "CatpureDevice");

            UnInstallDeviceChangeSetting();


            Trace.WriteLine("UnInstallPluginMiscSetting Begin------------------------------------------------------------", "CatpureDevice");
            UnInstallPluginMiscSetting();
            Trace.WriteLine("UnInstallPluginMiscSetting End------------------------------------------------------------", "CatpureDevice");

            Trace.WriteLine("UnInstallDeviceNotify Begin------------------------------------------------------------", "CatpureDevice");

            UnInstallDeviceNotify();

            Trace.WriteLine("UnInstallDeviceNotify End------------------------------------------------------------", "CatpureDevice");

            Trace.WriteLine("PreviewPanel Close Begin------------------------------------------------------------", "CatpureDevice");
            _CaptureBaseView.PreviewPanel.ClosePreviewControl();            
            Trace.WriteLine("PreviewPanel Close End------------------------------------------------------------", "CatpureDevice");

            // The Windows Forms host is removed from the grid before it is disposed, so the visual
            // tree no longer refers to it.
            _CaptureBaseView.CaptureSceneGrid.Children.Remove(_CaptureBaseView.windowsFormsHost);
            _CaptureBaseView.windowsFormsHost.Dispose();

            // Timecode, mode and capture flags return to their start values, so a later load
            // starts a fresh session.
            _PreviousCapturedHour = 0;
            _PreviousCapturedMin = 0;
            _PreviousCapturedSec = 0;

            _IsCaptureMode = true;
            _HasBeenCaptured = false;
            _ContinueCaptureFlag = false;

            // The view's command bindings from InstallCommandBindings are cleared before the view
            // reference is dropped.
            _CaptureBaseView.CommandBindings.Clear();
            _CaptureBaseView = null;

            _Loaded = false;

            // A collection is forced after the view and the COM surface are released.
            ImportHelper.ForceGC();
            Trace.WriteLine("OnCleanup End------------------------------------------------------------", "CatpureDevice");
        }

        #endregion

        #region Overrides of NavigationAwarePluginBase<OpenMediaPluginViewModel,OpenMediaPluginModel>

        /// <summary>
        /// Shows the capture view with a fade and the workspace tray collapsed; nothing happens
        /// without the application service.
        /// </summary>
        protected override void OnExecuteCore()
        {
            if (_appService!=null)
            {
                _appService.Navigate(_CaptureBaseView,WorkflowTransitionEffect.FadeInOut,WorkspaceTrayState.Collapsed);
            }
        }
        #endregion


        /// <summary>
        /// GetDevice is empty here and runs after the base initialisation.
        /// </summary>
        public override void Initplugin()
        {
            base.Initplugin();
            GetDevice();
        }
        /// <summary>
        /// Clear catpure item
        /// </summary>
        /// <param name="dbProgressValue"></param>
        protected override void PluginClearMediaItemList(double dbProgressValue)
        {
            // The tray selection is cleared before the lists are emptied.
            // MediaTray_SelectionChanged ignores the null, so clearing does not switch to preview
            // mode.
            if (_CaptureBaseView != null)
            {
                _CaptureBaseView.MediaTray.SelectedItem = null;
            }

            // Both flags are true, so the media item list and the capture items are both cleared;
            // the progress value is not used here.
            CaptureDeviceDataModel.DataModelClearMediaItemList(true, true);
        }

        /// <summary>
        /// Passed straight to the capture data model.
        /// </summary>
        public override void ClearCurrentDeviceAndDeviceList()
        {
            CaptureDeviceDataModel.ClearCurrentDeviceAndDeviceList();
        }
        #endregion

        #region virtual Function
        /// <summary>
        /// A blank event name counts as failed capture setup, so the video button is unchecked and
        /// the event panel reset before the base action runs.
        /// </summary>
        protected override void EventNameIsBlankAction()
        {
            CaptureVideoPreWorkFailedAction();
            base.EventNameIsBlankAction();
        }

        /// <summary>
        /// When the original disk lacks space, the application's default import folder is returned.
        /// </summary>
        protected override string OriginalDiskNotEnoughAction(bool bIsToNewEvent, FolderType folderType)
        {
            string fileSystemWorkDirectory = FolderHelper.GetDefaultImportFolder(_appService);

            // Only for an existing event, not a new one, the default folder is also shown in the
            // event combo and made the import folder for the given folder type.
            if (!bIsToNewEvent){
                _CaptureBaseView.NewEventPanel.EventComboBox.Text = fileSystemWorkDirectory;
                ImportDeviceDataModel.SetNewImportFolder(_appService.MediaLibrary, fileSystemWorkDirectory, folderType);
            }

            return fileSystemWorkDirectory;
        }

        /// <summary>
        /// Only for an existing event the user is told that the event's disk lacks space.
        /// </summary>
        protected override void FindEnoughSpaceAction(bool bIsToNewEvent, string strEventName)
        {
            if (!bIsToNewEvent)
            {
                // The worker thread only posts the message box back to the UI dispatcher; see
                // ShowMessageBoxThreadFunc.
                Thread thread = new Thread(new ParameterizedThreadStart(ShowMessageBoxThreadFunc));
                thread.Start(strEventName);
            }
        }

        /// <summary>
        /// A full or invalid chosen folder is handled the same way as any other failed capture
        /// setup.
        /// </summary>
        protected override void DiskFullorInvalidForSpecificFolderAction()
        {
            CaptureVideoPreWorkFailedAction();
        }
        #endregion

        #region protected function
        /// <summary>
        /// After the base layout, automatic import-date folders are switched off for capture.
        /// </summary>
        protected override void ReLayoutView()
        {
            base.ReLayoutView();
            _AutoCreateImportDateSupport = false;
        }

        /// <summary>
        /// Turns the screen saver off for the plugin's lifetime, and UnInstallPluginMiscSetting
        /// turns it back on.
        /// </summary>
        protected virtual void InstallPluginMiscSetting()
        {
            Win32API.SystemParametersInfoSet(Win32API.SPI_SETSCREENSAVEACTIVE, 0, 0, 0);

            // The preview slider's Value and Maximum are bound two-way to the main slider, so both
            // show the same volume.
            Binding volumeValueBinding = new Binding("Value");
            volumeValueBinding.Source = _CaptureBaseView.VolumeControlSlider;
            volumeValueBinding.Mode = BindingMode.TwoWay;
            _CaptureBaseView.PreviewPanel.VolumeControlSlider.SetBinding(RangeBase.ValueProperty, volumeValueBinding);

            Binding volumeMaxBinding = new Binding("Maximum");
            volumeMaxBinding.Source = _CaptureBaseView.VolumeControlSlider;
            volumeMaxBinding.Mode = BindingMode.TwoWay;
            _CaptureBaseView.PreviewPanel.VolumeControlSlider.SetBinding(RangeBase.MaximumProperty, volumeMaxBinding);
            // Maximum is set before Value because a slider coerces Value into its range; a mixer
            // level above the old maximum would otherwise be clamped.
            uint iMin, iMax, iSel;
            CMixerControl.uvGetVolume(out iSel, out iMax, out iMin);
            _CaptureBaseView.VolumeControlSlider.Maximum = iMax;
            _CaptureBaseView.VolumeControlSlider.Value = (int)iSel;
        }

        /// <summary>
        /// Cleans up the full-screen window and turns the screen saver back on.
        /// </summary>
        protected virtual void UnInstallPluginMiscSetting()
        {
            FullScreenWindow.Clean();
            Win32API.SystemParametersInfoSet(Win32API.SPI_SETSCREENSAVEACTIVE, 1, 0, 0);
        }


        /// <summary>
        /// A click on either capture button runs CaptureBT_Click and then, through these bindings
        /// on the view, the view model's command. OnCleanup clears the bindings.
        /// </summary>
        protected virtual void InstallCommandBindings()
        {
            // The view's command bindings carry the view model's handlers for both capture
            // commands.
            Core.CommandModel videoCommand = CaptureDeviceViewModel.CaptureVideoCommandModel;
            Core.CommandModel imageCommand = CaptureDeviceViewModel.CaptureImageCommandModel;
            _CaptureBaseView.CommandBindings.Add(new CommandBinding(videoCommand.Command, videoCommand.OnExecute));
            _CaptureBaseView.CommandBindings.Add(new CommandBinding(imageCommand.Command, imageCommand.OnExecute));
            // With Command set, WPF runs each command after the button's Click handlers, so
            // CaptureBT_Click has already done its setup when the command executes.
            _CaptureBaseView.CapturePanel.CaptureVideoBT.Command = videoCommand.Command;
            _CaptureBaseView.CapturePanel.CaptureImageBT.Command = imageCommand.Command;
        }

        /// <summary>
        /// Empty here; OnCleanup calls it as the counterpart of ReLayoutView.
        /// </summary>
        protected virtual void UnReLayoutView()
        {
        }
        #endregion

        #region UI

        protected virtual void GetDevice()
        {
        }

        /// <summary>
        /// 设定当前设备
        /// </summary>
        protected virtual void SetCurrentDevice(MediaCaptureDevice captureDevice)
        {
            // Switching devices first closes settings, stops any recording and the current driver,
            // and clears the media item list while keeping the captured items.
            CloseSettingsPanel();
            WaitProgressingWork();

            CapturePluginClearDataModel(true, false);

            ImportDeviceDataModel.CurrentMediaDevice = captureDevice;

            if (captureDevice != null){
                // The preview window is set to the capture scene handle before the driver opens.
                // With &&, preview starts only if opening the driver succeeded.
                GGDeviceIOManager.GetInstance().SetCapturePreviewWindow(captureDevice.DeviceIODevice, (int)_CaptureBaseView.CaptureSceneHandle.Handle);
                captureDevice.OpenDeviceSuccess = GGDeviceIOManager.GetInstance().OpenCaptureDriver(captureDevice.DeviceIODevice, 1) &&
                                                 GGDeviceIOManager.GetInstance().CaptureDoPreview(captureDevice.DeviceIODevice, 1);

                if (captureDevice.OpenDeviceSuccess){
                    SetCaptureFormats(false);
                }else{
                    // If opening failed and the current device, which is captureDevice, no longer
                    // has an I/O object, the device is dropped from the list and the controls are
                    // left as they were.
                    if(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice == null)
                    {
                        //captureDevice has been closed
                        ImportDeviceDataModel.DeviceList.Remove(captureDevice);
                        return;
                    }
                }
            }

            // Controls are enabled only for a device that opened and began previewing; a null
            // device disables them.
            EnableCaptureControls(captureDevice != null && captureDevice.OpenDeviceSuccess);
        }

        /// <summary>
        /// An open or preview error disables the capture controls, and success enables them.
        /// </summary>
        protected virtual void OpenDriveOrDoPreviewErrorHandle(bool bInitError)
        {
            EnableCaptureControls(!bInitError);
        }

        /// <summary>
        /// Acts only in capture mode with a current device, because in preview mode the driver is
        /// already closed.
        /// </summary>
        protected virtual void CloseDrive()
        {
            // The Direct3D image is released first, then preview is stopped before the driver
            // closes, the same order used when switching to preview mode.
            if (ImportDeviceDataModel.CurrentMediaDevice != null && _IsCaptureMode){
                ClearD3DImage();
                GGDeviceIOManager.GetInstance().CaptureDoPreview(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, 0);
                GGDeviceIOManager.GetInstance().CloseCaptureDriver(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            }
        }

        /// <summary>
        /// 根据视频设备是否可用来设定相应的面板
        /// </summary>
        protected virtual void EnableCaptureControls(bool bIsEnabled)
        {
            // The capture buttons, language button, volume and full-screen panels and the settings
            // panel are enabled or disabled together, and the recording light is hidden in both
            // cases.
            if (_CaptureBaseView != null)
            {
                _CaptureBaseView.CapturePanel.CaptureButtonPanel.IsEnabled = _CaptureBaseView.LanguageBt.IsEnabled = _CaptureBaseView.VolumeStackPanel.IsEnabled = _CaptureBaseView.FullScreenStackPanel.IsEnabled = bIsEnabled;
                _CaptureBaseView.SettingsPanel.IsEnabled = bIsEnabled;
                _CaptureBaseView.CaptureVideoLight.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Empty hook, called on each real mode change before the mode switches.
        /// </summary>
        protected virtual void CapturePluginChangeModeExtraWork(bool bIsCaptureMode)
        {
            ;
        }

        /// <summary>
        /// Empty hook, called when no capture device is found at load.
        /// </summary>
        protected virtual void TVShowNoDeviceMsgBox()
        {
            ;
        }

        /// <summary>
        /// Returning false lets an abort status fall through to the normal timecode update. A
        /// subclass that returns true ends the handling of that report.
        /// </summary>
        protected virtual bool CaptureAbortFunction()
        {
            return false;
        }
        /// <summary>
        /// Same rule for a FAT32 4 GB abort: returning true stops the timecode update for that
        /// report.
        /// </summary>
        protected virtual bool CaptureFAT324GAbortFunction(uint h, uint m, uint s)
        {
            return false;
        }

        /// <summary>
        /// Runs on each progress report while the device says it is capturing. Below
        /// _MinCaptureFreeSpace free bytes on the import drive, ContinueCapture stops this segment
        /// and sets up a restart that keeps counting. Example: 400 MB free is under the 490 MB
        /// limit, so a recording at 1:02:10 stops and the next segment counts on from 1:02:10.
        /// </summary>
        protected virtual void CheckCaptureEndTime(uint h, uint m, uint s)
        {
            if (_CaptureBaseView == null)
                return;

            // Reports that arrive after capturing has stopped are ignored.
            if (!GGDeviceIOManager.GetInstance().IsCapturing)
                return;

            // Free space is read for the root of the import folder's drive.
            DriveInfo importDrive = new DriveInfo(Directory.GetDirectoryRoot(ImportDeviceDataModel.ImportFolder));

            if (importDrive.TotalFreeSpace < _MinCaptureFreeSpace)
            {
                ContinueCapture(h, m, s);
            }
        }

        /// <summary>
        /// Empty hook, called in CaptureBT_Click after the temporary D2D folder is set.
        /// </summary>
        protected virtual void D2DPluginSetD2DDataModel()
        {
            ;
        }

        /// <summary>
        /// The base check always passes, so a device import goes on to the cancel label and the D2D
        /// UI.
        /// </summary>
        protected virtual bool PreCheckingForD2D()
        {
            return true;
        }

        /// <summary>
        /// Base hook for an event import; it only logs.
        /// </summary>
        protected virtual void PreCheckingForToEvent()
        {
            Debug.WriteLine("RET_SUPPORT_TO_EVENT", "TVD");
        }

        /// <summary>
        /// capture video 前的prework
        /// </summary>
        /// <returns></returns>
        protected virtual bool StartCapturePreWork()
        {
            // Returning false makes CaptureBT_Click run CaptureVideoPreWorkFailedAction; the base
            // always allows the start.
            return true;
        }

        /// <summary>
        /// Returning true makes StopCaptureVideo treat a video click as a stop even when the device
        /// is not capturing. It then adds the import folder back to monitoring and leaves the grid
        /// disabled.
        /// </summary>
        protected virtual bool StopCatpurePreWork()
        {
            return false;
        }

        /// <summary>
        /// 获取每一个设备支持具价在Capture模式下的格式，然后传入CaptureDeviceDataModel设置VideoFormailtList
        /// </summary>
        /// <returns>设置默认选择的VideoFormat的索引</returns>
        protected virtual int SetCaptureFormats(bool bIsDVBT)
        {
            // Needs a current device. The supported formats are logged, passed to the data model,
            // and the resulting list is logged too.
            List<_ECaptureFormat> captureFormats = GGDeviceIOManager.GetInstance().GetSupportCaptureFormats(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
            
            foreach(_ECaptureFormat format in captureFormats){
                Trace.WriteLine("captureFormats have: "+format.ToString(),"Capture Device");
            }
            CaptureDeviceDataModel.SetCaptureVideoFormats(captureFormats, bIsDVBT);
            int iCount = CaptureDeviceDataModel.VideoFormatList.Count;
            foreach (CaptureFormatClass formatClass in CaptureDeviceDataModel.VideoFormatList)
            {
                Trace.WriteLine("VideoFormatList have: " + formatClass.Format.ToString(), "Capture Device");
            }
            // The default is the last entry whose format is LAST_CAPTURE_FORMAT, because the loop
            // does not stop at a match; with no match it stays 0. Example: formats [A, LAST, B]
            // give index 1.
            int iDefaultFormatIndex = 0;
            for (int i = 0; i < iCount; i++)
            {
                if (CaptureDeviceDataModel.VideoFormatList[i].Format == _ECaptureFormat.LAST_CAPTURE_FORMAT)
                    iDefaultFormatIndex = i;
            }
            return iDefaultFormatIndex;
        }

        /// <summary>
        /// Passing false while recording disables the image button, exit button, device combo,
        /// full-screen button, settings and tray together.
        /// </summary>
        protected virtual void EnableUIForCaptureVideo(bool bIsEnabled)
        {
            if (_CaptureBaseView != null)
            {
                _CaptureBaseView.CapturePanel.CaptureImageBT.IsEnabled =
                _CaptureBaseView.ManulModeExitButton.IsEnabled = _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.IsEnabled = _CaptureBaseView.FullScrennBt.IsEnabled = _CaptureBaseView.SettingsPanel.IsEnabled = _CaptureBaseView.MediaTray.IsEnabled = bIsEnabled;
                // The recording light is shown exactly while these controls are disabled.
                _CaptureBaseView.CaptureVideoLight.Visibility = bIsEnabled ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Empty hook, called in CaptureBT_Click after the time base is set.
        /// </summary>
        protected virtual void SetCaptureEndTime()
        {
        }
        #region Catpture Button
        /// <summary>
        /// for capture plugin
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ExitButton_Click_for_Capture(object sender, RoutedEventArgs e)
        {
            // With captured items in the tray the plugin is closed, otherwise it is aborted. Abort
            // can refuse while a recording blocks exit.
            if (_CaptureBaseView != null && _CaptureBaseView.MediaTray.Items.Count > 0)
            {
                Close();
            }
            else
            {
                Abort();
            }
            Trace.WriteLine("CapturePlugin Exit------------------------------------------------------------", "DeviceIO Plugin");
        }

        /// <summary>
        /// Empty hook; PreCheckingForCaptureVideo calls it with Visible for device imports.
        /// </summary>
        protected virtual void ShowD2DUI(Visibility visibility)
        {
            ;
        }

        /// <summary>
        /// Empty hooks. Stop is called before recording and when preview mode opens; start is
        /// called after a stop and when going back to capture mode.
        /// </summary>
        protected virtual void DVStopMonitor()
        {
            ;
        }
        protected virtual void DVStartMonitor()
        {
            ;
        }

        /// <summary>
        /// Empty hook, called in CaptureBT_Click once D2DImportCheck passes.
        /// </summary>
        protected virtual void D2DSetTempImportFolder()
        {
            ;
        }

        /// <summary>
        /// Empty hook, called once recording has been set up.
        /// </summary>
        protected virtual void SetCaptureQuality()
        {
        }

        /// <summary>
        /// Shows the running total from CaptureDeviceImportPlugin_CaptureVideoNotify2 on the
        /// capture panel.
        /// </summary>
        protected virtual void SetCaptureTimeCode(uint h, uint m, uint s)
        {
            if (_CaptureBaseView != null) //_CaptureBaseView在db plugin中不为空
                _CaptureBaseView.CapturePanel.SetRecordTime(h, m, s);
        }

        /// <summary>
        /// Reads the TV System preference, with 0 as the fallback passed to the registry service.
        /// The value has to unbox to int.
        /// </summary>
        public virtual _ECapDevTimeBase GetCaptureDeviceTimeBase()
        {
            object oTVMode = _appService.RegistryService.GetLocalMachineRegistryValue("Preference", "TV System", 0, GGRDomain.PLUGINLOCALSETTING);

            // 0 selects NTSC, and any other number selects PAL.
            if ((int)oTVMode == 0)
                return _ECapDevTimeBase.CDD_TVSystemBaseNTSC;
            else
                return _ECapDevTimeBase.CDD_TVSystemBasePAL;
        }

        /// <summary>
        /// NTSC gives 720x480 and PAL gives 720x576. A default-constructed resolution is returned
        /// for any other time base that an override of GetCaptureDeviceTimeBase reports.
        /// </summary>
        public virtual CaptureResolution GetCaptureDeviceResolution()
        {
            _ECapDevTimeBase tvScale = GetCaptureDeviceTimeBase();

            if (tvScale == _ECapDevTimeBase.CDD_TVSystemBaseNTSC)
                return new CaptureResolution(720, 480);
            else if (tvScale == _ECapDevTimeBase.CDD_TVSystemBasePAL)
                return new CaptureResolution(720, 576);
            else
                return new CaptureResolution();
        }

        /// <summary>
        /// Returns the ratio currently chosen in the data model.
        /// </summary>
        public virtual CaptureRatio GetCaptureDeviceRatio()
        {
          return CaptureDeviceDataModel.CurrentCaptureRatio;
        }

        /// <summary>
        /// Maps the stored quality, kept as an int and compared against CaptureQuality, to 8000,
        /// 6000 or 4000 for High, Medium and Low. Any other value gives 0.
        /// </summary>
        public virtual uint GetCaptureDeviceBitRate()
        {
            if (CaptureDeviceDataModel.CurrentQuality == (int)CaptureQuality.High)
                return 8000;
            else if (CaptureDeviceDataModel.CurrentQuality == (int)CaptureQuality.Medium)
                return 6000;
            else if (CaptureDeviceDataModel.CurrentQuality == (int)CaptureQuality.Low)
                return 4000;
            
            return 0;
        }

        /// <summary>
        /// Same table as above, but the quality is given directly instead of read from the data
        /// model.
        /// </summary>
        public virtual uint GetCaptureDeviceBitRate(CaptureQuality captureQuality)
        {
            if (captureQuality == CaptureQuality.High)
                return 8000;
            else if (captureQuality == CaptureQuality.Medium)
                return 6000;
            else if (captureQuality == CaptureQuality.Low)
                return 4000;
            
            return 0;
        }

        /// <summary>
        /// Empty hook, called in CaptureBT_Click before the folder setup.
        /// </summary>
        protected virtual void ExtraWorkForStartCapture()
        {
        }

        /// <summary>
        /// Empty hook, called from StopCaptureVideo, the completion handler and
        /// CaptureVideoPreWorkFailedAction, so one recording can reach it more than once.
        /// </summary>
        protected virtual void ExtraWorkForStopCapture()
        {
            ;
        }
        #endregion
        #endregion

        #region Virtual Function Implemetation For CaptureImportPlugin
        /// <summary>
        /// 让CaptureVideoBT勾选
        /// </summary>
        /// <param name="bIsChecked"></param>
        protected void ExecuteCaptureVideoBT(bool bIsChecked)
        {
            // Sets the check state and then raises Click synchronously, so CaptureBT_Click runs as
            // it does for a user click.
            _CaptureBaseView.CapturePanel.CaptureVideoBT.IsChecked = bIsChecked;
            _CaptureBaseView.CapturePanel.CaptureVideoBT.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            // Raising the Click event does not execute a button's Command, so the video command is
            // run directly afterwards.
            CaptureDeviceViewModel.CaptureVideoCommandModel.OnExecute(null, null);
        }

        protected void WaitStopCaptureItem()
        {
            // A stop click is simulated only while the device reports capturing; otherwise nothing
            // happens.
            if (GGDeviceIOManager.GetInstance().IsCapturing)
            {
                ExecuteCaptureVideoBT(false);
            }
        }

        /// <summary>
        /// device 从列表中删除
        /// </summary>
        /// <param name="captureDevice"></param>
        protected void DeviceRemoveBehavior(MediaCaptureDevice captureDevice)
        {
            // Removes a device from the list. If it is the current device and others remain,
            // another device is selected first, so the combo handler switches devices before the
            // removal.
            if (ImportDeviceDataModel.DeviceList.Contains(captureDevice)){
                if (ImportDeviceDataModel.CurrentMediaDevice == captureDevice){
                    if (ImportDeviceDataModel.DeviceList.Count > 1){
                        if (_CaptureBaseView != null){
                            // Example: with devices [A, B, C] and A current, index 1 (B) is
                            // selected. With C current, index 0 (A) is selected. Without a view
                            // only the removal happens.
                            if (ImportDeviceDataModel.DeviceList.IndexOf(captureDevice) == 0){
                                _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 1;
                            }else{
                                _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                            }
                        }
                    }
                }
                ImportDeviceDataModel.DeviceList.Remove(captureDevice);
            }
        }

        /// <summary>
        /// Closes the settings panel only if it is open.
        /// </summary>
        protected void CloseSettingsPanel()
        {
            if (_CaptureBaseView != null && _CaptureBaseView.SettingsPanel.IsOpen)
                _CaptureBaseView.SettingsPanel.IsOpen = false;
        }

        protected void CapturePluginClearDataModel(bool bCleanMediaItemList, bool bCleanCaptureItems)
        {
            // The selection is cleared only when capture items are being emptied, so the tray
            // never keeps a removed item selected.
            if (_CaptureBaseView != null){
                if (bCleanCaptureItems){
                    _CaptureBaseView.MediaTray.SelectedItem = null;
                }
            }
            CaptureDeviceDataModel.DataModelClearMediaItemList(bCleanMediaItemList, bCleanCaptureItems);
        }

        /// <summary>
        /// Called when free space runs low. The video button is disabled around the simulated stop.
        /// That stop runs with _ContinueCaptureFlag still false, so it is a plain stop; the
        /// timecode and flags set afterwards make the completion handler restart recording and keep
        /// counting.
        /// </summary>
        protected void ContinueCapture(uint h, uint m, uint s)
        {
            _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
            ExecuteCaptureVideoBT(false);
            _PreviousCapturedHour = h;
            _PreviousCapturedMin = m;
            _PreviousCapturedSec = s;
            _ResetCaptureTimeCode = false;
            _ContinueCaptureFlag = true;
            _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = true;
        }

        /// <summary>
        /// Marks the setup as failed, puts the event panel back to normal, unchecks the video
        /// button and runs the stop hook.
        /// </summary>
        protected void CaptureVideoPreWorkFailedAction()
        {
            ImportDeviceDataModel.ImportPreWorkFailed = true;
            _CaptureBaseView.NewEventPanel.PresentMode = PresentMode.Normal;
            _CaptureBaseView.CapturePanel.CaptureVideoBT.IsChecked = false;
            ExtraWorkForStopCapture();
        }

        protected void ChangeCaptureOrPreviewMode(bool bIsCaptureMode)
        {
            ChangeCaptureOrPreviewMode(bIsCaptureMode, false);
        }

        protected void ChangeCaptureOrPreviewMode(bool bIsCaptureMode, bool bSkipInitDevice)
        {
            // Asking for the current mode does nothing, and the hook is not called.
            if (_IsCaptureMode == bIsCaptureMode)
                return;
            // The subclass hook runs before any driver or visibility change.
            CapturePluginChangeModeExtraWork(bIsCaptureMode);

            if (bIsCaptureMode)
            {
                MediaCaptureDevice captureDevice = ImportDeviceDataModel.CurrentMediaDevice as MediaCaptureDevice;
                // bSkipInitDevice returns to capture mode without reopening the driver. If opening
                // fails, OpenDriveOrDoPreviewErrorHandle disables the capture controls, but the
                // mode still changes.
                if (captureDevice != null && !bSkipInitDevice)
                {
                    captureDevice.OpenDeviceSuccess = GGDeviceIOManager.GetInstance().OpenCaptureDriver(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, 1) &&
                                   GGDeviceIOManager.GetInstance().CaptureDoPreview(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, 1);

                    OpenDriveOrDoPreviewErrorHandle(!captureDevice.OpenDeviceSuccess);
                }
                _IsCaptureMode = true;
                _CaptureBaseView.CaptureGrid.Visibility = _CaptureBaseView.SettingsPanelRoot.Visibility = Visibility.Visible;
                _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.IsEnabled = true;
                _CaptureBaseView.PreviewGrid.Visibility = Visibility.Hidden;
            }else{
                // Leaving capture mode stops preview before closing the driver.
                if (ImportDeviceDataModel.CurrentMediaDevice != null){
                    GGDeviceIOManager.GetInstance().CaptureDoPreview(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, 0);
                    GGDeviceIOManager.GetInstance().CloseCaptureDriver(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
                }
            
                // The Direct3D surface is released even without a current device, and the device
                // combo is locked while previewing.
                ClearD3DImage();

                _IsCaptureMode = false;
                _CaptureBaseView.CaptureGrid.Visibility = _CaptureBaseView.SettingsPanelRoot.Visibility = Visibility.Hidden;
                _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.IsEnabled = false;
                _CaptureBaseView.PreviewGrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The time base is stored in the data model from GetCaptureDeviceTimeBase, which
        /// subclasses may override.
        /// </summary>
        protected void SetCaptureTimeBase()
        {
            CaptureDeviceDataModel.CapDevTimeBase = GetCaptureDeviceTimeBase();
        }

        private void InstallDeviceChangeSetting()
        {
            // The combo lists the data model's devices, and its handler is attached before a
            // device is selected, so the selection below opens that device.
            _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.ItemsSource = this.ImportDeviceDataModel.DeviceList;
            _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectionChanged += new SelectionChangedEventHandler(DeviceComboBox_SelectionChanged);

            // The first device whose name equals the active device name is selected.
            if (ImportDeviceDataModel.DeviceList.Count > 0){
                string activeDevice = GetActiveDeviceName();
                foreach (MediaDevice device in ImportDeviceDataModel.DeviceList){
                    if (device.DeviceName == activeDevice){
                        _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedItem = device;
                        break;
                    }
                }
                // If no name matched, the first device is used.
                if (_CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedIndex == -1){
                    _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                }
            }else{
                TVShowNoDeviceMsgBox();
            }
        }

        /// <summary>
        /// Detaches the device list and removes the combo handler.
        /// </summary>
        private void UnInstallDeviceChangeSetting()
        {
            _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.ItemsSource = null;
            _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectionChanged -= new SelectionChangedEventHandler(DeviceComboBox_SelectionChanged);
        }

        /// <summary>
        /// The next and previous buttons are enabled through converters from the tray's item count
        /// and selected index. The preview button depends on the capture panel's
        /// EnablePreviewControl and the count. Each MultiBinding gets its own Binding objects.
        /// </summary>
        private void InstallPreviewControlButtonBinding()
        {
            MultiBinding NextBindingTmp = new MultiBinding();

            Binding trayItemsLengthBinding = new Binding("Count");
            trayItemsLengthBinding.Source = _CaptureBaseView.MediaTray.Items;

            Binding selectedIndexBinding = new Binding("SelectedIndex");
            selectedIndexBinding.Source = _CaptureBaseView.MediaTray;

            // The next button's converter gets the count and the selected index, in that order.
            NextBindingTmp.Converter = new NextButtonEnableConverter();
            NextBindingTmp.Bindings.Add(trayItemsLengthBinding);
            NextBindingTmp.Bindings.Add(selectedIndexBinding);

            _CaptureBaseView.PreviewPanel.NextItemBT.SetBinding(FrameworkElement.IsEnabledProperty, NextBindingTmp);

            MultiBinding PreviousBindingTmp = new MultiBinding();

            Binding trayItemsLengthBinding2 = new Binding("Count");
            trayItemsLengthBinding2 .Source = _CaptureBaseView.MediaTray.Items;

            Binding selectedIndexBinding2 = new Binding("SelectedIndex");
            selectedIndexBinding2.Source = _CaptureBaseView.MediaTray;

            // The previous button's converter gets the same inputs in the same order.
            PreviousBindingTmp.Converter = new PreviewButtonEnableConverter();
            PreviousBindingTmp.Bindings.Add(trayItemsLengthBinding2);
            PreviousBindingTmp.Bindings.Add(selectedIndexBinding2);

            _CaptureBaseView.PreviewPanel.PreItemBT.SetBinding(FrameworkElement.IsEnabledProperty, PreviousBindingTmp);


            /////////for calture mode
            MultiBinding PreviewBindingTmp = new MultiBinding();
            Binding enablePreviewControlBinding = new Binding("EnablePreviewControl");
            enablePreviewControlBinding.Source = _CaptureBaseView.CapturePanel;

            Binding trayItemsLengthBinding3 = new Binding("Count");
            trayItemsLengthBinding3.Source = _CaptureBaseView.MediaTray.Items;

            // The preview button's converter gets EnablePreviewControl first and the count second.
            PreviewBindingTmp.Converter = new PreviewControlEnableConverter();
            PreviewBindingTmp.Bindings.Add(enablePreviewControlBinding);
            PreviewBindingTmp.Bindings.Add(trayItemsLengthBinding3);

            _CaptureBaseView.CapturePanel.PreviewButton.SetBinding(FrameworkElement.IsEnabledProperty, PreviewBindingTmp);
        }

        /// <summary>
        /// Clears the three bindings, which returns IsEnabled to its default of true.
        /// </summary>
        private void UnInstallPreviewControlButtonBinding()
        {
            BindingOperations.ClearBinding(_CaptureBaseView.PreviewPanel.NextItemBT, FrameworkElement.IsEnabledProperty);
            BindingOperations.ClearBinding(_CaptureBaseView.PreviewPanel.PreItemBT, FrameworkElement.IsEnabledProperty);
            BindingOperations.ClearBinding(_CaptureBaseView.CapturePanel.PreviewButton, FrameworkElement.IsEnabledProperty);

            // All three buttons are then disabled explicitly so they do not stay enabled after
            // cleanup.
            _CaptureBaseView.PreviewPanel.NextItemBT.IsEnabled = _CaptureBaseView.PreviewPanel.PreItemBT.IsEnabled = _CaptureBaseView.CapturePanel.PreviewButton.IsEnabled = false;
        }

        /// <summary>
        /// Does nothing for a null item or when the user answers No. The indices are taken before
        /// removal because the tray adjusts its selection when the item leaves the list.
        /// </summary>
        private void DeleteCaptureItem(ImportCaptureItem captureItem)
        {
            //Delete file from tray and disk
            if (captureItem == null)
                return;

            if (_appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_DELETE_FILE"), MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            // Example: with [a, b, c] and b selected and shown, both indices are 1. After removal
            // the tray's new SelectedIndex is read, and that item is opened, or the preview
            // emptied if it is -1.
            int iCurIndex = _CaptureBaseView.MediaTray.SelectedIndex;
            int iItemIndex = CaptureDeviceDataModel.CaptureItems.IndexOf(captureItem);

            CaptureDeviceDataModel.CaptureItems.Remove(captureItem);

            // Only in preview mode, and only when the deleted item was the one selected, does the
            // preview panel change.
            if (!_IsCaptureMode && iCurIndex == iItemIndex)
            {
                iCurIndex = _CaptureBaseView.MediaTray.SelectedIndex;
                if (iCurIndex == -1)
                    _CaptureBaseView.PreviewPanel.Open(null);
                else
                    _CaptureBaseView.PreviewPanel.Open(CaptureDeviceDataModel.CaptureItems[iCurIndex]);
            }

            try{
                // The library item is looked up by full path and removed from its owning event;
                // any error is reported and not thrown.
                string media = Path.GetFullPath(captureItem.FileName);
                IMediaItem mediaCache = _appService.MediaLibrary.GetMediaItem(media);
                if (mediaCache != null)
                {
                    IMediaEvent ownerEvent = mediaCache.OwnerEvent;
                    if (ownerEvent != null)
                    {
                        ownerEvent.RemoveMediaItem(mediaCache);
                    }
                    ownerEvent = null;
                }
                mediaCache = null;
            }
            catch (Exception ex)
            {
                ImportHelper.ShowExceptionMessage(ex, "Delete Capture Item Error", "[MediaImporter][CaptureImportPlugin][DeleteCaptureItem]");
            }
        }

        /// <summary>
        /// Finds the previewed item by an exact, case-sensitive match of its path. Nothing happens
        /// when no item matches, or when stepping past either end.
        /// </summary>
        private void ChangePreviewItem(bool bNext)
        {
            int iCount = CaptureDeviceDataModel.CaptureItems.Count;
            if (iCount == 0)
                return;

            int i = 0;
            for (; i < iCount; i++)
            {
                // This comparison uses ordinary string equality, unlike the case-insensitive match
                // in MediaLibrary_MediaCatalogChanged.
                if (CaptureDeviceDataModel.CaptureItems[i].FileName == _CaptureBaseView.PreviewPanel.CurrentPath)
                    break;
            }

            // Nothing happens at either end of the list, nor when no item is previewed.
            if (i == iCount || (bNext && i == iCount - 1) || (!bNext && i == 0))
                return;
            // Example: with 3 items and the second previewed (i = 1), next selects index 2 and
            // previous selects index 0. MediaTray_SelectionChanged then opens the new item.
            i += bNext ? 1 : -1;
            _CaptureBaseView.MediaTray.SelectedIndex = i;
            _CaptureBaseView.MediaTray.ScrollIntoView(CaptureDeviceDataModel.CaptureItems[i]);
        }


        /// <summary>
        /// Runs on the thread started by FindEnoughSpaceAction, but only posts to the UI dispatcher
        /// at Send priority. There the event name is formatted into the low-space text and shown.
        /// </summary>
        private void ShowMessageBoxThreadFunc(object o)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(
                delegate(Object folder)
                {
                    string eveName = (string)folder;
                    string msg = ResourceLoader.LoadString("IMPORTER_CAPTURE_EVENTSPACE_NOTENOUGH");
                    msg = string.Format(msg, eveName);
                    ShowMessageBoxWithCheck(msg, MessageBoxButton.OK);
                }), o);


        }
        /// <summary>
        /// Stop Current Capture Video
        /// </summary>
        /// <returns></returns>
        private bool StopCaptureVideo()
        {
            // The subclass stop hook is asked first, and its answer counts as a stop even when the
            // device is not capturing.
            bool bStopCapture = StopCatpurePreWork();
            // A stop resets the tooltip, hides the record content, re-enables the controls
            // disabled for recording and starts the DV monitor hook again.
            if (GGDeviceIOManager.GetInstance().IsCapturing || bStopCapture){
                if (bStopCapture && _UnMonitorFolder != string.Empty)
                    _appService.MediaLibrary.MonitorFolder(_UnMonitorFolder);

                if (IsToEvent)
                    _appService.HeaderController.AllowsExitApp = true;

                _CaptureBaseView.CapturePanel.CaptureVideoBT.ToolTip = ResourceLoader.LoadString("IMPORTER_ACTION_STARTRECORD");
                _CaptureBaseView.CapturePanel.HideRecordContent();

                EnableUIForCaptureVideo(true);
                DVStartMonitor();

                // After a real device stop the grid is enabled here. After a hook stop it stays
                // disabled.
                if (!bStopCapture)
                    _CaptureBaseView.ManualModeGrid.IsEnabled = true;

                ExtraWorkForStopCapture();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A device import runs the D2D check, then relabels the exit button as cancel and shows
        /// the D2D UI. An event import runs its own hook. The method returns false only when the
        /// D2D check fails.
        /// </summary>
        private bool PreCheckingForCaptureVideo()
        {
            if (IsToDevice){
                if (!PreCheckingForD2D())
                    return false;
                else{
                    _CaptureBaseView.ManulModeExitButton.Content = ResourceLoader.LoadString("IMPORTER_ACTION_CANCEL");
                    ShowD2DUI(Visibility.Visible);
                }
            }
            else{
                PreCheckingForToEvent();
            }
            return true;
        }
        #endregion
    }
}
