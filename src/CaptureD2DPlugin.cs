/*
 * Adds a direct-to-disc path to the capture import plugin, so captured video can go straight to a
 * burner instead of only to an event. When the feature is licensed, plugin setup creates a helper
 * that owns the data model, gives the new-event panel a to-device mode, and binds its text blocks,
 * progress bar, capacity bar and burner list to that model. The model reports disc, format and
 * burn events back through D2dDataModel_Callback, which runs them on the UI dispatcher and updates
 * buttons, message boxes and the helper's inserted/formatted flags. The license check only counts
 * if ReLayoutView runs before InstallPluginMiscSetting, because only ReLayoutView evaluates it
 * into _EnableD2D, which every later override tests. Teardown unhooks the handlers and turns
 * autoplay back on after binding setup turned it off.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.IO;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.Core.Win7Helper;
using Cyrofen.FensaVik.Create.Authoring;
using Cyrofen.FensaVik.Create.AuthoringCore;
using Cyrofen.FensaVik.PluginCommon;
using ComVoiceOverLib;


namespace Cyrofen.FensaVik.MediaImporter
{
    public class CaptureD2DPlugin : CaptureImportPlugin, IDirect2DiscPlugin
    {
        /// <summary>
        /// Owns the data model and the disc-inserted and disc-formatted flags. It is null until
        /// setup succeeds and is cleared again by a successful uninstall.
        /// </summary>
        protected Direct2DiscHelper _D2DHelper;
        /// <summary>
        /// True only while a message box raised by this class is open. Callbacks check it to close
        /// that box before showing another one, or when the disc is removed or exit is disabled.
        /// </summary>
        private bool _MessageShowed = false;
        /// <summary>
        /// Read once, when the plugin object is constructed, from the application's main window. It
        /// is used only to reset the taskbar progress state after a burn ends.
        /// </summary>
        private IntPtr _MainWindowPtr = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
        /// <summary>
        /// Returns null when there is no helper. Several callers dereference it without a check, so
        /// they depend on _EnableD2D being true only after setup has produced a model.
        /// </summary>
        protected Cyrofen.FensaVik.Create.Authoring.D2DDataModel D2DDataModel
        {
            get
            {
                if (_D2DHelper != null)
                {
                    return _D2DHelper.D2DDataModel;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Starts true. CheckIsEnableD2D sets it false unless the feature is licensed, and setup
        /// sets it false when no data model could be created. Every override below returns to base
        /// behaviour while it is false.
        /// </summary>
        protected bool _EnableD2D = true;

        /// <summary>
        /// False whenever no helper exists, so callers need no separate null check.
        /// </summary>
        protected bool DiscInserted
        {
            get
            {
                return ((_D2DHelper != null) && _D2DHelper.DiscInserted);
            }
        }

        /// <summary>
        /// Like DiscInserted: false without a helper. Set to true by the DiscFormatted callback.
        /// </summary>
        protected bool DiscFormated
        {
            get
            {
                return ((_D2DHelper != null) && _D2DHelper.DiscFormated);
            }
        }

        #region private
        /// <summary>
        /// Event mode needs no disc, so the capture button is re-enabled and the insert-disc prompt
        /// is hidden before the subclass hooks adjust options and the import button.
        /// </summary>
        private void EventRadio_Checked(object sender, RoutedEventArgs e)
        {
            _CaptureBaseView.ChangeEventDeviceMode(true);
            _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = true;
            _CaptureBaseView.NewEventPanel.InsertDiscTB.Visibility = Visibility.Hidden;
            optionPanelUIChange();
            SetImportButtonStatus();
        }

        /// <summary>
        /// Device mode first recomputes the media type from the connected burner. After a disc is
        /// formatted, the output burner can no longer be changed. The project-format display is
        /// then refreshed through ProjectFmt_SelectionChanged.
        /// </summary>
        private void DeviceRadio_Checked(object sender, RoutedEventArgs e)
        {
            _CaptureBaseView.ChangeEventDeviceMode(false);
            //if the device is connected, then recalculate the D2D parameters
            D2DDataModel.UpdateMediaType(true);
            if (DiscFormated)
            {
                _CaptureBaseView.NewEventPanel.OutPutDeviceComboBox.IsEnabled = false;
            }
            optionPanelUIChange();
            ProjectFmt_SelectionChanged();
            SetImportButtonStatus();
            ExtraWorkWhenSwitchToDevice();
        }

        /// <summary>
        /// Disables the whole capture view while the disc settings view is shown. Leaving that page
        /// goes through LeaveD2DMenuSettingPage, which recalculates the durations.
        /// </summary>
        private void EditMenuButton_Click(object sender, RoutedEventArgs e)
        {
            _CaptureBaseView.IsEnabled = false;
            _appService.Navigate(_D2DHelper.D2DSettingView);
        }

        //DataBinding
        private void InstallDataBinding()
        {
            // Wires the capture view to two sources. The timer and status fields come from the D2D
            // data model, and the disc size and burner fields come from the core disc info and
            // data model. Autoplay is switched off at the end; uninstall switches it back on.
            Trace.WriteLine("D2DInstallDataBinding Begin------------------------------------------------------------", "D2DDevice");
            //for Remaining time
            Binding binding = new Binding();
            binding.Source = D2DDataModel.D2DTimer;
            binding.Path = new System.Windows.PropertyPath("TimerCountString");
            _CaptureBaseView.Direct2DiscPanel.RemainingTimeTB.SetBinding(TextBlock.TextProperty, binding);

            //now display the current status.
            binding = new Binding();
            binding.Source = D2DDataModel;
            binding.Path = new System.Windows.PropertyPath("currentTask");
            _CaptureBaseView.Direct2DiscPanel.StatusTB.SetBinding(TextBlock.TextProperty, binding);

            binding = new Binding();
            binding.Source = D2DDataModel;
            binding.Path = new System.Windows.PropertyPath("currentProgress");
            _CaptureBaseView.Direct2DiscPanel.Direct2DiscProgress.SetBinding(ProgressBar.ValueProperty, binding);

            binding = new Binding();
            binding.Source = D2DDataModel;
            binding.Path = new System.Windows.PropertyPath("MaxCaptureDuration");
            // The converter turns the model's MaxCaptureDuration into the text shown as the
            // maximum record time.
            RemainingTimeConverter remainTimeConverter = new RemainingTimeConverter();
            binding.Converter = remainTimeConverter;
            _CaptureBaseView.NewEventPanel.MaxRecordTimeTB.SetBinding(TextBlock.TextProperty, binding);

            // This binding has no Source, so it resolves against the radio's inherited
            // DataContext. That DataContext is set on the new-event panel a few steps below, to
            // the core controller's data model.
            binding = new Binding("isBurnerReady");
            _CaptureBaseView.NewEventPanel.DeviceRadio.SetBinding(RadioButton.IsEnabledProperty, binding);

            binding = new Binding();
            binding.Source = CoreDataModel.discinfo;
            binding.Path = new System.Windows.PropertyPath("TotalSpace");

            // Both disc-size bindings read TotalSpace and pass the core data model as the
            // converter parameter. One feeds a text block and the other feeds the capacity bar's
            // disc size.
            DiscSizeConverter discSizeConvert = new DiscSizeConverter();
            binding.Converter = discSizeConvert;
            binding.ConverterParameter = D2DDataModel.coreController.DataModel;
            _CaptureBaseView.NewEventPanel.DiscSizeTB.SetBinding(TextBlock.TextProperty, binding);

            // Setting the panel's DataContext here is what makes the source-less bindings for
            // isBurnerReady, burners and burners.ActiveIndex resolve.
            _CaptureBaseView.NewEventPanel.DataContext = D2DDataModel.coreController.DataModel;
            binding = new Binding("burners");
            _CaptureBaseView.NewEventPanel.OutPutDeviceComboBox.SetBinding(ComboBox.ItemsSourceProperty, binding);

            binding = new Binding("burners.ActiveIndex");
            _CaptureBaseView.NewEventPanel.OutPutDeviceComboBox.SetBinding(ComboBox.SelectedIndexProperty, binding);

            binding = new Binding();
            binding.Source = CoreDataModel.discinfo;
            binding.Path = new System.Windows.PropertyPath("TotalSpace");
            DiscSizeConverter2 discSizeConverter2 = new DiscSizeConverter2();
            binding.Converter = discSizeConverter2;
            binding.ConverterParameter = D2DDataModel.coreController.DataModel;
            _CaptureBaseView.NewEventPanel.CapacityPbr.SetBinding(DiscCapacity.DiscSizeProperty, binding);

            // The capacity bar compares the disc size from the binding above with this estimated
            // project size.
            binding = new Binding();
            binding.Source = D2DDataModel;
            binding.Path = new System.Windows.PropertyPath("EstimateProjectSize");
            _CaptureBaseView.NewEventPanel.CapacityPbr.SetBinding(DiscCapacity.CurrentSizeProperty, binding);
            Trace.WriteLine("D2DInstallDataBinding End------------------------------------------------------------", "D2DDevice");
            Core.AutoPlayHelper.Singleton.DisableAutoplay();
        }

        /// <summary>
        /// A disc change only needs the import button state refreshed; the subclass decides what
        /// that means.
        /// </summary>
        private void DiscChanged()
        {
            SetImportButtonStatus();
        }

        /// <summary>
        /// Does nothing when no capture is running. Otherwise it stops the capture through the
        /// capture button handler. In device mode the button then stays disabled, so a failed disc
        /// capture can't simply be restarted.
        /// </summary>
        protected void CaptureVideoFailedNotify()
        {
            if (!GGDeviceIOManager.GetInstance().IsCapturing)
            {
                return;
            }

            ExecuteCaptureVideoBT(false);
            if (IsToDevice)
            {
                _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
            }
        }

        protected void RecordTimeChanged(int Hour, int Min, int Sec)
        {
            if (D2DDataModel != null)
            {
                // The sum is computed in int and then widened to long. Example: 1 h 30 min 15 s
                // gives 3600 + 1800 + 15 = 5415 seconds.
                long duration = Hour * 3600 + Min * 60 + Sec;
                D2DDataModel.changeCaptureDuration(duration);
            }
        }

        protected void ChangeD2DAspectRatio()
        {
            if (D2DDataModel != null)
            {
                // Only 16:9 and 4:3 are mapped. Any other capture ratio leaves the model's aspect
                // ratio unchanged.
                if (CaptureDeviceDataModel.CurrentCaptureRatio == CaptureRatio.CAPTURERATIO_16by9)
                {
                    D2DDataModel.ChangeAspectRatio(AspectRatio.AspectRatio_16_9);
                }
                else if (CaptureDeviceDataModel.CurrentCaptureRatio == CaptureRatio.CAPTURERATIO_4by3)
                {
                    D2DDataModel.ChangeAspectRatio(AspectRatio.AspectRatio_4_3);
                }
            }
        }

        /// <summary>
        /// A null device keeps the model's current device, but the durations are still recomputed.
        /// The inputs are the bitrates at the high, medium and low quality levels plus the ratio,
        /// resolution and time base.
        /// </summary>
        protected void D2DSetActiveDevice(UnifiedDeviceIOLib.IDeviceIOCaptureDevice captureDevice)
        {
            if (D2DDataModel != null)
            {
                if(captureDevice != null)
                {
                    D2DDataModel.SetActiveDevice(captureDevice);
                }
                uint MaxBitrate = GetCaptureDeviceBitRate(CaptureQuality.CAPTUREQUALITY_HIGH);
                uint NormalBitrate = GetCaptureDeviceBitRate(CaptureQuality.CAPTUREQUALITY_MEDIUM);
                uint MinBitrate = GetCaptureDeviceBitRate(CaptureQuality.CAPTUREQUALITY_LOW);
                CaptureRatio Ratio = GetCaptureDeviceRatio();
                CaptureResolution Resolution = GetCaptureDeviceResolution();
                UnifiedDeviceIOLib._ECapDevTimeBase TimeBase = GetCaptureDeviceTimeBase();

                D2DDataModel.reCalculateProfileDuration2(MaxBitrate, NormalBitrate, MinBitrate, Ratio, Resolution, TimeBase);
                D2DDataModel.changeCaptureDuration();
            }

        }

        /// <summary>
        /// Clears the flag first, so both early returns leave the feature off: one when there is no
        /// licensing service, the other when the feature's status is anything but licensed.
        /// </summary>
        private void CheckIsEnableD2D()
        {
            _EnableD2D = false;
            
            if (_appService.PASMService == null)
            {
                return;
            }

            ePASM_FEATURE_STATUS Status;
            
            _appService.PASMService.FindFeatureStatus("ICT-D2D", out Status);
            
            if (Status != ePASM_FEATURE_STATUS.ePASM_FEATURE_LICENSED)
            {
                return;
            }
            _EnableD2D = true;
        }
        #endregion

        #region protected
        /// <summary>
        /// Empty here. The callbacks and mode switches call it after disc or mode changes.
        /// </summary>
        protected virtual void SetImportButtonStatus()
        {
        }

        /// <summary>
        /// Runs after the settings page is left, so the capture duration reflects any changed
        /// settings.
        /// </summary>
        protected virtual void LeaveMenuSettingPage()
        {
            if (D2DDataModel != null)
            {
                D2DDataModel.reCalculateProfileDuration3();
                D2DDataModel.changeCaptureDuration();
            }
        }

        /// <summary>
        /// Empty hook, called after a mode switch.
        /// </summary>
        protected virtual void optionPanelUIChange()
        {
        }

        /// <summary>
        /// Empty hook. ProjectFmt_SelectionChanged calls it with a format and ratio chosen from the
        /// active project format.
        /// </summary>
        protected virtual void ShowVideoFormat(bool bShowVideoFormat, BurnFormat burnFormat, CaptureRatio captureRatio)
        {
        }

        /// <summary>
        /// Empty hook, called last when device mode is selected.
        /// </summary>
        protected virtual void ExtraWorkWhenSwitchToDevice()
        {
        }

        /// <summary>
        /// Empty hook. It receives false when exit becomes disabled and true when exit is enabled
        /// again.
        /// </summary>
        protected virtual void ChangeCreateDeiscPanelUIEnabled(bool bEnable)
        {
        }
        #endregion

        #region Override
        /// <summary>
        /// The license is checked here, after the base layout. Only when it is granted does the
        /// new-event panel span two columns and gain the ToDevice mode flag.
        /// </summary>
        protected override void ReLayoutView()
        {
            base.ReLayoutView();
            CheckIsEnableD2D();
            if (!_EnableD2D)
            {
                return;
            }
            Grid.SetColumnSpan(_CaptureBaseView.NewEventPanel, 2);
            _CaptureBaseView.NewEventPanel.D2DCapacityStackPanel.VerticalAlignment = VerticalAlignment.Bottom;
            _CaptureBaseView.NewEventPanel.Mode |= NewEventPanelMode.ToDevice;
            _CaptureBaseView.NewEventPanel.Margin = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Setup order: create the helper, and if no data model came out, switch the feature off
        /// and drop the ToDevice flag. Otherwise hook the radios and menu button, bind, adopt the
        /// current media device, subscribe to capture failures and sync the aspect ratio.
        /// </summary>
        protected override void InstallPluginMiscSetting()
        {
            base.InstallPluginMiscSetting();

            if (!_EnableD2D)
            {
                return;
            }
            Trace.WriteLine("D2DInsatallPluginMisc Begin------------------------------------------------------------","D2DDevice");
            try
            {
                Trace.WriteLine("new D2DHelper","D2DDevice");
                _D2DHelper = new Direct2DiscHelper(this);
                _D2DHelper.InstallD2DMiscSetting(55);
            }
            catch (Exception ex)
            {
                // The exception is shown and not rethrown, so execution falls through to the
                // null-model check below.
                ImportHelper.ShowExceptionMessage(ex, "Install D2DHelper MiscSetting Error", "[MediaImporter][CaptureD2DPlugin][InstallPluginMiscSetting]");
            }
            // If the helper or its data model could not be set up, the error was shown and the
            // plugin goes on without a disc target.
            if (D2DDataModel == null)
            {
                _EnableD2D = false;
                _CaptureBaseView.NewEventPanel.Mode &= ~NewEventPanelMode.ToDevice;
                return;
            }

            _CaptureBaseView.NewEventPanel.Mode |= NewEventPanelMode.ToDevice;

            _CaptureBaseView.NewEventPanel.EventRadio.Checked += EventRadio_Checked;
            _CaptureBaseView.NewEventPanel.DeviceRadio.Checked += DeviceRadio_Checked;
            _CaptureBaseView.NewEventPanel.EditMenuButton.Click += EditMenuButton_Click;
            InstallDataBinding();
            if (ImportDeviceDataModel.CurrentMediaDevice != null)
            {
                // The `as` cast yields null when the current device is not a capture device. The
                // model then receives null.
                D2DDataModel.SetActiveDevice(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice as UnifiedDeviceIOLib.IDeviceIOCaptureDevice);
            }

            // Lets this class stop the capture and disable the button when the capture command
            // reports a failure.
            CaptureDeviceViewModel.CaptureVideoCommand cmd = CaptureDeviceViewModel.CaptureVideoCommandModel as CaptureDeviceViewModel.CaptureVideoCommand;
            cmd.CaptureVideoFailedNotify += new VoidDelegate(CaptureVideoFailedNotify); 
            
            ChangeD2DAspectRatio();
            Trace.WriteLine("D2DInsatallPluginMisc End------------------------------------------------------------", "D2DDevice");
        }

        /// <summary>
        /// When setup failed it already set _EnableD2D to false, so this returns before it would
        /// touch the null helper.
        /// </summary>
        protected override void UnInstallPluginMiscSetting()
        {
            base.UnInstallPluginMiscSetting();

            if (!_EnableD2D)
            {
                return;
            }
            Trace.WriteLine("D2DUnInstallPluginMiscSetting Begin------------------------------------------------------------", "D2DDevice");
            try
            {
                _D2DHelper.UnInstallD2DMiscSetting();
                // The helper is cleared only when its own uninstall succeeds; after an exception
                // it stays assigned.
                _D2DHelper = null;
            }
            catch (Exception ex)
            {
                ImportHelper.ShowExceptionMessage(ex, "UnInstall D2DHelper MiscSetting Error", "[MediaImporter][CaptureD2DPlugin][UnInstallPluginMiscSetting]");
            }

            _CaptureBaseView.NewEventPanel.EventRadio.Checked -= EventRadio_Checked;
            _CaptureBaseView.NewEventPanel.DeviceRadio.Checked -= DeviceRadio_Checked;
            _CaptureBaseView.NewEventPanel.EditMenuButton.Click -= EditMenuButton_Click;

            CaptureDeviceViewModel.CaptureVideoCommand cmd = CaptureDeviceViewModel.CaptureVideoCommandModel as CaptureDeviceViewModel.CaptureVideoCommand;
            // Removing a freshly created delegate works because delegate equality compares target
            // and method. This removes the handler that was added during setup.
            cmd.CaptureVideoFailedNotify -= new VoidDelegate(CaptureVideoFailedNotify); 
            
            // Restores the autoplay that the binding setup disabled.
            Core.AutoPlayHelper.Singleton.EnableAutoplay();
            Trace.WriteLine("D2DUnInstallPluginMiscSetting End------------------------------------------------------------", "D2DDevice");
        }

        /// <summary>
        /// During conversion the user is asked first. Yes marks ConvertAbort, so the later Burned
        /// callback skips its result message, then allows app exit, aborts the conversion, waits
        /// 500 ms and continues to the base exit. No cancels the exit. Any other result, such as a
        /// box closed by a callback, also continues to exit.
        /// </summary>
        protected override void ExitButton_Click_for_Capture(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_EnableD2D)
            {
                if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Converting)
                {
                    MessageBoxResult dr;
                    // The flag is set around the modal call so a disc callback can close this box.
                    _MessageShowed = true;
                    dr = _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_CONVERT_ABORT"), MessageBoxButton.YesNo);
                    _MessageShowed = false;
                    if (dr == MessageBoxResult.Yes)
                    {
                        _D2DHelper.ConvertAbort = true;
                        // Called on the UI thread, Invoke runs the delegate right away before the
                        // conversion is aborted.
                        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new TDelegate0(delegate
                        {
                            _appService.HeaderController.AllowsExitApp = true;
                        }));
                        D2DDataModel.AbortConverting();
                        System.Threading.Thread.Sleep(500);
                    }
                    else if (dr == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                else if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Formating)
                {
                    //do nothing, because while the dvd is formating, the exit button is disabled.
                    //but I don't know why it still enabled. So add this work here.
                    return;
                }
            }
            base.ExitButton_Click_for_Capture(sender, e);
        }

        /// <summary>
        /// Returns true on every path. When a capture is running it is stopped. In event mode the
        /// elapsed h/m/s are kept and the continue flags are set, so the next capture carries on
        /// the timecode instead of resetting it, and the button is enabled again. In device mode
        /// the button stays disabled.
        /// </summary>
        protected override bool CaptureFAT324GAbortFunction(uint h, uint m, uint s)
        { 
            if (!GGDeviceIOManager.GetInstance().IsCapturing)
            {
                return true;
            }
            _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
            ExecuteCaptureVideoBT(false);  
            // For example, stopping at 0:29:58 stores 0, 29 and 58, so the next capture continues
            // from there.
            if (IsToEvent)
            {
                _PreviousCapturedHour = h;
                _PreviousCapturedMin = m;
                _PreviousCapturedSec = s;
                _ResetCaptureTimeCode = false;
                _ContinueCaptureFlag = true;
                _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = true;
            }
            return true;
        }

        protected override void ShowD2DUI(Visibility visibility)
        {
            _CaptureBaseView.Direct2DiscPanel.RootGrid.Visibility = visibility;
        }

        /// <summary>
        /// The capture command only gets the model in device mode. Clearing it in event mode keeps
        /// the command from using a model left from an earlier device capture.
        /// </summary>
        protected override void D2DPluginSetD2DDataModel()
        {
            CaptureDeviceViewModel.CaptureVideoCommand cmd = CaptureDeviceViewModel.CaptureVideoCommandModel as CaptureDeviceViewModel.CaptureVideoCommand;
            if (IsToDevice)
            {
                cmd.SetD2DDataModel(D2DDataModel);
            }
            else
            {
                //"FinishCapturing" may not be called, so set to null here.
                cmd.SetD2DDataModel(null);
            }
        }

        /// <summary>
        /// Only device mode sets the import folder, taken from a working folder chosen for the
        /// total import size. Event mode keeps whatever folder the base logic set.
        /// </summary>
        protected override void D2DSetTempImportFolder()
        {
            //get clip folder
            if (IsToDevice)
            {
                ImportDeviceDataModel.ImportFolder = WorkingFolderHelper.GetWorkingFolder(ImportDeviceDataModel.ImportTotalSize, false);
                return;
            }
        }

        /// <summary>
        /// When enabling in device mode, the capture button comes back only if the import pre-work
        /// failed. The device selector is enabled only while the model reports no disc or ready,
        /// and the capture light is hidden. Disabling, and either call in event mode, go to the
        /// base.
        /// </summary>
        protected override void EnableUIForCaptureVideo(bool bIsEnabled)
        {
            if(IsToDevice)
            {
                if (bIsEnabled)
                {
                    if (ImportDeviceDataModel.ImportPreWorkFailed)
                    {
                        _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = true;
                    }
                    else
                    {
                        _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
                    }
                    if (D2DDataModel != null)
                    {
                        if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.NoDisc
                            || D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Ready)
                        {
                            _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.IsEnabled = true;
                        }
                        else
                        {
                            _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.IsEnabled = false;
                        }
                    }
                    //also show the ready
                    _CaptureBaseView.CaptureVideoLight.Visibility = bIsEnabled ? Visibility.Hidden : Visibility.Visible;
                }
                else
                {
                    base.EnableUIForCaptureVideo(bIsEnabled);
                }
            }
            else
            {
                base.EnableUIForCaptureVideo(bIsEnabled);
            }
        }

        /// <summary>
        /// While the disc is burning, formatting or capturing, an interrupt message is shown in a
        /// separate process and the abort is refused. In every other state the base abort runs.
        /// </summary>
        public override void Abort()
        {
            if (_EnableD2D)
            {
                if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Burning
                    || D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Formating
                    || D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Capturing)
                {
                    Cyrofen.FensaVik.Create.Authoring.Helper.ShowBurningInterruptMessageInExternalProcess();
                    return;
                }
            }
            base.Abort();
        }
        #endregion

        #region IDirect2DiscPlugin
        /// <summary>
        /// Gives the helper access to the application services.
        /// </summary>
        public IAppService ApplicationService { get { return _appService; } }
        /// <summary>
        /// Gives the helper access to the capture view it drives.
        /// </summary>
        public object PluginView { get { return _CaptureBaseView; } }
        public void LeaveD2DMenuSettingPage()
        {
            LeaveMenuSettingPage();
        }

        //I have to call this function, beause the datamodel can't perform actions.
        public void D2dDataModel_Callback(D2DDataModel.DTDMessage msg, Object sender)
        {
            // The whole handler runs through Dispatcher.Invoke, so the caller waits until it
            // finishes, including any modal message box. In event mode every message is ignored.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new TDelegate0(delegate
            {
                if (!IsToDevice)
                {
                    return;
                }
                switch (msg)
                {
                    // Burned: sender is a bool for success. Exit is allowed again. If the user had
                    // not aborted the conversion, the result is shown, the disc is ejected,
                    // taskbar progress is cleared and Abort runs through this class's override.
                    // After a user abort only the taskbar is reset.
                    case D2DDataModel.DTDMessage.Burned:

                        _appService.HeaderController.AllowsExitApp = true;

                        if (!_D2DHelper.ConvertAbort)
                        {
                            bool burned = (bool)sender;
                            string message = "";
                            if (burned)
                            {
                                message = ResourceLoader.LoadString("BURN_DISC_COMPLETE");
                            }
                            else
                            {
                                message = ResourceLoader.LoadString("BURN_FAIL");
                            }
                            _appService.MessageBox.Show(message);
                            try
                            {
                                // Eject errors are swallowed so the taskbar reset and Abort still
                                // run.
                                CoreDataModel.burners.EjectActiveBurner();
                            }
                            catch (Exception)
                            {
                            }
                            if (Windows7Taskbar.IsRuningOnWin7)
                            {
                                Windows7Taskbar.SetProgressState(_MainWindowPtr, Windows7Taskbar.ThumbnailProgressState.NoProgress);
                            }
                            Abort();
                            break;
                        }
                        else
                        {
                            //if the burning is canceled by user, only reset the taskbar progress.
                            if (Windows7Taskbar.IsRuningOnWin7)
                            {
                                Windows7Taskbar.SetProgressState(_MainWindowPtr, Windows7Taskbar.ThumbnailProgressState.NoProgress);
                            }
                        }
                        break;
                    // ExitDisabled: locks the manual exit button and app exit, closes any box this
                    // class has open, and disables the disc panel through the hook.
                    case D2DDataModel.DTDMessage.ExitDisabled:
                        //"Capturing" UI.Doon't let user exit during burning.
                        _CaptureBaseView.ManulModeExitButton.IsEnabled = false;
                        //At the same time, the MessageBox should be closed.
                        if (_MessageShowed == true)
                        {
                            _appService.MessageBox.Close();
                            _MessageShowed = false;
                        }
                        _appService.HeaderController.AllowsExitApp = false;
                        ChangeCreateDeiscPanelUIEnabled(false);
                        break;
                    // DiscInserted: hides the insert prompt, enables capture, records the disc on
                    // the helper, and redoes the same duration recalculation as D2DSetActiveDevice
                    // without changing the device.
                    case D2DDataModel.DTDMessage.DiscInserted:
                        //both mode
                        _CaptureBaseView.NewEventPanel.InsertDiscTB.Visibility = Visibility.Hidden;
                        _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = true;
                        _D2DHelper.DiscInserted = true;
                        //and change info for D2DDataModel.
                        uint MaxBitrate = GetCaptureDeviceBitRate(CaptureQuality.CAPTUREQUALITY_HIGH);
                        uint NormalBitrate = GetCaptureDeviceBitRate(CaptureQuality.CAPTUREQUALITY_MEDIUM);
                        uint MinBitrate = GetCaptureDeviceBitRate(CaptureQuality.CAPTUREQUALITY_LOW);
                        CaptureRatio Ratio = GetCaptureDeviceRatio();
                        CaptureResolution Resolution = GetCaptureDeviceResolution();
                        UnifiedDeviceIOLib._ECapDevTimeBase TimeBase = GetCaptureDeviceTimeBase();
                        
                        D2DDataModel.reCalculateProfileDuration2(MaxBitrate, NormalBitrate, MinBitrate, Ratio, Resolution, TimeBase);
                        D2DDataModel.changeCaptureDuration();
                        DiscChanged();
                        break;
                    // DiscRemoved reverses the inserted state and closes any open box, because a
                    // question about the removed disc no longer applies.
                    case D2DDataModel.DTDMessage.DiscRemoved:
                        //both mode
                        _CaptureBaseView.NewEventPanel.InsertDiscTB.Visibility = Visibility.Visible;
                        _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
                        _D2DHelper.DiscInserted = false;
                        DiscChanged();
                        if (_MessageShowed == true)
                        {
                            _appService.MessageBox.Close();
                            _MessageShowed = false;
                        }
                        break;
                    // The disc-error cases share one pattern: close any box already shown, set the
                    // flag around the new modal box, then eject once it is dismissed.
                    case D2DDataModel.DTDMessage.DiscProtected:
                        //both mode, because when device mode is selected, the "EventRadio" is set enabled again.
                        if (_MessageShowed == true)
                        {
                            _appService.MessageBox.Close();
                        }
                        _MessageShowed = true;
                        _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_DISCUSED"));
                        _MessageShowed = false;
                        CoreDataModel.burners.EjectActiveBurner();
                        break;
                    // Same pattern for an unsupported disc.
                    case D2DDataModel.DTDMessage.DiscNotSupported:
                        if (_MessageShowed == true)
                        {
                            _appService.MessageBox.Close();
                        }
                        _MessageShowed = true;
                        _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_UNSUPPORTDISC"));
                        _MessageShowed = false;
                        CoreDataModel.burners.EjectActiveBurner();
                        break;
                    // For this message, sender carries the quality level as an int, which is
                    // copied into the capture model.
                    case D2DDataModel.DTDMessage.StatusReady:
                        this.CaptureDeviceDataModel.CurrentQuality = (int)sender;
                        break;
                    case D2DDataModel.DTDMessage.StatusNoDisc:
                        break;
                    // Shows a custom Yes/No box with Format and Eject labels. Yes formats for
                    // DVD-VR and No ejects; any other result, such as a box closed by another
                    // event, does nothing.
                    case D2DDataModel.DTDMessage.StatusDVDFormat:
                        if (_MessageShowed == true)
                        {
                            _appService.MessageBox.Close();
                        }
                        _MessageShowed = true;
                        MessageBoxResult rs = _appService.MessageBox.ShowCustomizeYesNo(ResourceLoader.LoadString("IMPORTER_ACTION_FORMAT"), ResourceLoader.LoadString("IMPORTER_ACTION_EJECT"), ResourceLoader.LoadString("IMPORTER_WARNING_FORMAT"), "");
                        _MessageShowed = false;
                        if (rs == MessageBoxResult.Yes)
                        {
                            D2DDataModel.FormatDiscForDVDVR();
                        }
                        else if (rs == MessageBoxResult.No)
                        {
                            CoreDataModel.burners.EjectActiveBurner();
                        }
                        break;
                    case D2DDataModel.DTDMessage.DiscNeedErase:
                        if (_MessageShowed == true)
                        {
                            _appService.MessageBox.Close();
                        }
                        _MessageShowed = true;
                        MessageBoxResult dr;
                        dr = _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_ERASE"), MessageBoxButton.YesNo);
                        _MessageShowed = false;
                        // Only an explicit No ejects and only an explicit Yes confirms the erase; a
                        // box closed by another event does neither.
                        if (dr == MessageBoxResult.No)
                        {
                            CoreDataModel.burners.EjectActiveBurner();
                        }
                        else if (dr == MessageBoxResult.Yes)
                        {
                            D2DDataModel.EraseConfirmed = true;
                        }
                        break;
                    // Shows the message, then ejects the disc.
                    case D2DDataModel.DTDMessage.DiscFormattingPassed:
                        if (_MessageShowed == true)
                        {
                            _appService.MessageBox.Close();
                        }
                        _MessageShowed = true;
                        _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_FORMAT_FAILED"));
                        _MessageShowed = false;
                        CoreDataModel.burners.EjectActiveBurner();
                        break;
                    // Once formatted, both the output burner and event mode are locked. The helper
                    // flag also makes later device-mode switches keep the burner combo disabled.
                    case D2DDataModel.DTDMessage.DiscFormatted:
                        _CaptureBaseView.NewEventPanel.OutPutDeviceComboBox.IsEnabled = false;
                        _CaptureBaseView.NewEventPanel.EventRadio.IsEnabled = false;
                        _D2DHelper.DiscFormated = true;
                        break;
                    // When playback fails, the disc panel is hidden and the capture UI goes back
                    // through the enabling path.
                    case D2DDataModel.DTDMessage.PlayVideoFailed:
                        ShowD2DUI(Visibility.Hidden);
                        EnableUIForCaptureVideo(true);
                        break;
                    case D2DDataModel.DTDMessage.FormatDiscFailed:
                        _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_UNSUPPORTFORMAT"));
                        break;
                    // Re-enables both exit buttons and the disc panel through the hook.
                    case D2DDataModel.DTDMessage.ExitEnabled:
                        _CaptureBaseView.ManulModeExitButton.IsEnabled = _CaptureBaseView.AutoModeExitButton.IsEnabled = true;
                        ChangeCreateDeiscPanelUIEnabled(true);
                        _appService.HeaderController.AllowsExitApp = false;
                        break;

                    // This message is accepted but needs no action here.
                    case D2DDataModel.DTDMessage.FirstPlayCapturedVideo:
                        break;
                }
            }));
        }

        /// <summary>
        /// Reads the active project format of the active disc type and compares it to the localized
        /// AVCHD and BDMV names, so it must match the loaded resource text exactly. AVCHD maps to
        /// AVCHD at 16:9, BDMV to BDMV at 16:9, and any other format to BDMV at 4:3.
        /// </summary>
        public void ProjectFmt_SelectionChanged()
        {
            string activeFormat = ((ObservableCollectionWithSelector<Cyrofen.FensaVik.Create.Authoring.D2DDataModel.DiscType>)(D2DDataModel.discTypes)).ActiveItem.supportedProjectFormats.ActiveItem.Format;
            string def_avchd = ResourceLoader.LoadString("FRIENDLY_NAME_AVCHD");
            string def_bdmv = ResourceLoader.LoadString("FRIENDLY_NAME_BDMV");
            if (activeFormat == def_avchd)
            {
                ShowVideoFormat(false, BurnFormat.BurnFormat_AVCHD, CaptureRatio.CAPTURERATIO_16by9);
            }
            else if (activeFormat == def_bdmv)
            {
                ShowVideoFormat(false, BurnFormat.BurnFormat_BDMV, CaptureRatio.CAPTURERATIO_16by9);
            }
            else
            {
                ShowVideoFormat(false, BurnFormat.BurnFormat_BDMV, CaptureRatio.CAPTURERATIO_4by3);
            }
        }
        #endregion
    }
}
