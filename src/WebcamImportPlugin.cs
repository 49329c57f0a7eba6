/*
 * Implements the webcam capture plugin and three converters for preview navigation. ReLayoutView
 * builds the sound and settings panels, wires the slider, combo box, microphone level and
 * capture-failure handlers, and starts level monitoring. UnReLayoutView undoes that wiring and
 * drops the panels. Starting a capture runs a one-second countdown timer whose final tick executes
 * the capture command, and stopping during the countdown cancels it on the next tick. All data
 * models come from one WebcamImportViewModel made by CreateViewModel.
 */
using System;
using System.Collections.Generic;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.Core;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Controls;
using Cyrofen.FensaVik.PluginCommon;
using System.Windows;
using System.Windows.Data;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Resources;
using Cyrofen.FensaVik.VolumeControl;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "6E04C1FB-C6C5-47b9-95DA-961F198400F6")]
    public class WebcamImportPlugin : CaptureImportPlugin
    {
        private WebcamImportViewModel _WebcamImportViewModel;
        private SoundControlPanel _SoundControlPanel;
        private WebcamSettingPanel _WebcamSettingPanel;
        /// <summary>
        /// Value on the countdown label; reset to 3 at each start.
        /// </summary>
        private int _CountDown = 3;
        private bool _IsCaptureCountDown;
        /// <summary>
        /// Set by StopCaptureCountDown and acted on by the next timer tick.
        /// </summary>
        private bool _StopCaptureCountDownFlag;
        private DispatcherTimer _CountDownTimer;
        private ComVoiceOverLib.ComVoiceOverApiClass voiceOver = new ComVoiceOverLib.ComVoiceOverApiClass();

        #region plugin constructor
        public WebcamImportPlugin()
        {
            _DefaultImportFolder = EnvironmentHelper.GetMyPictures();
            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_WEBCAM");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_WEBCAM");
            _thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromWebcam.png", UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region AddDevice
        public void AddDevice(MediaWebcamDevice webcamDevice)
        {
            ImportDeviceDataModel.DeviceList.Add(webcamDevice);
        }
        #endregion

        #region ImportDeviceDataModel
        /// <summary>
        /// This and CaptureDeviceDataModel return the same WebcamImportDataModel object; all three
        /// view-model properties read _WebcamImportViewModel, so they hold values only between
        /// CreateViewModel and DeleteViewModel.
        /// </summary>
        protected override ImportDeviceDataModel ImportDeviceDataModel
        {
            get { return _WebcamImportViewModel.WebcamImportDataModel; }
        }
        #endregion

        #region CaptureDeviceDataModel
        protected override CaptureDeviceDataModel CaptureDeviceDataModel
        {
            get { return _WebcamImportViewModel.WebcamImportDataModel; }
        }
        #endregion

        #region CaptureDeviceViewModel
        protected override CaptureDeviceViewModel CaptureDeviceViewModel
        {
            get { return _WebcamImportViewModel; }
        }
        #endregion

        #region CaptureVideoFailedNotifyEvent
        /// <summary>
        /// Acts only while the device manager still reports a capture in progress, passing false to
        /// ExecuteCaptureVideoBT.
        /// </summary>
        private void WebcamImportPlugin_CaptureVideoFailedNotify()
        {
            if (GGDeviceIOManager.GetInstance().IsCapturing)
            {
                ExecuteCaptureVideoBT(false);
            }
        }
        #endregion

        #region VideoFormatComboBox_SelectionChanged
        private void VideoFormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 means no selection, as when UnReLayoutView resets ItemsSource to null; the
            // stored format is then kept.
            if (_WebcamSettingPanel.VideoFormatComboBox.SelectedIndex != -1)
            {
		CaptureDeviceDataModel.CaptureVideoFormat = ((CaptureFormatClass)_WebcamSettingPanel.VideoFormatComboBox.SelectedItem).Format;
	    }
        }
        #endregion

        #region QuailtyComboBox_SelectionChanged
        private void QuailtyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // CurrentQuality takes the index even when it is -1; the quality value itself changes
            // only for a real selection.
            CaptureDeviceDataModel.CurrentQuality = _WebcamSettingPanel.QuailtyComboBox.SelectedIndex;
            if (_WebcamSettingPanel.QuailtyComboBox.SelectedIndex != -1)
            {
                CaptureDeviceDataModel.CaptureImageQuality = ((QualityClass)_WebcamSettingPanel.QuailtyComboBox.SelectedItem).Quality;
            }
        }
        #endregion

        #region MicVolumeControlSlider_ValueChanged
        private void MicVolumeControlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Scales the slider range onto 0..65535. Maximum is a double, so with Maximum 10 the
            // factor is 6553.5, and a value of 5 gives 32767.5, which the uint cast truncates to
            // 32767.
            double newVolumeRatio = e.NewValue * (65535 / _SoundControlPanel.VolumeControlSlider.Maximum);
            CMixerControl.uvSetRecVolumeAll((uint)newVolumeRatio);
        }
        #endregion

        #region InitializeEachDeviceCategory
        protected override void InitializeEachDeviceCategory()
        {
            // Initialises the capture and root categories in one call by OR-ing their flags.
            GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(UnifiedDeviceIOLib._EDeviceCategory.E_DEVICE_CATEGORY_CAPTURE | UnifiedDeviceIOLib._EDeviceCategory.E_DEVICE_CATEGORY_ROOT);
        }
	#endregion

	#region GetDevice
	protected override void GetDevice()
        {
           foreach (MediaDevice md in GGDeviceIOManager.GetInstance().DeviceList)
           {
               if (md is MediaWebcamDevice)
               {
                    AddDevice(md as MediaWebcamDevice);
               }
           }
        }
	#endregion

	#region CallbackMicIntensity
        private void voiceOver_callbackVolume(int nRDb, int nLDb)
        {
            object[] values = new object[2] { nRDb, nLDb };
            // Packs both channel values and queues the update at Background priority, so the
            // progress bar is set only on the dispatcher thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new MoreParameterDelegate(UpdateDbValue), values);
        }
        private object UpdateDbValue(object[] objectArray)
        {
            // Averages the channels with integer division: 10 and 15 give 12. The null check
            // covers updates still queued after UnReLayoutView dropped the panel.
            int intensity = (((int)objectArray[0]) + ((int)objectArray[1])) / 2;
            if (_SoundControlPanel != null)
            {
                _SoundControlPanel.SoundIntensityProgress.Value = (double)intensity;
            }
            return null;
        }
        #endregion

        #region SetCaptureFormats
        protected override int SetCaptureFormats(bool bIsDVBT)
        {
            // Shows in the combo box the format index the base selected.
            int index = base.SetCaptureFormats(bIsDVBT);
            _WebcamSettingPanel.VideoFormatComboBox.SelectedIndex = index;
            return index;
        }
        #endregion

        #region SetCaptureEndTime
        protected override void SetCaptureEndTime()
        {
            CaptureDeviceDataModel.HourEndTime = 0;
            CaptureDeviceDataModel.MinEndTime = 0;
        }
        #endregion

	#region StartCapturePreWork
	protected override bool StartCapturePreWork()
        {
            // Returns true while the countdown is still running; the capture itself starts only
            // from the final tick.
            StartCaptureCountDown();
            return true;
        }
	#endregion

	#region CapturePluginChangeModeExtraWork
	protected override void CapturePluginChangeModeExtraWork(bool bIsCaptureMode)
        {
            if (voiceOver == null)
            {
                return;
            }
            if (bIsCaptureMode)
            {
                //start
                voiceOver.fcStartMonitor(10);
            }
            else
            {
                //stop
                voiceOver.fcStopMonitor();
            }
        }
	#endregion

	#region StartCaptureCountDown
	private void StartCaptureCountDown()
        {
            // ImportPreWorkFailed stays true through the whole countdown and is cleared only when
            // it completes, so a cancelled countdown leaves it true.
            this.ImportDeviceDataModel.ImportPreWorkFailed = true;
            _IsCaptureCountDown = true;
            _StopCaptureCountDownFlag = false;
            _CountDown = 3;
            _CaptureBaseView.CountDownTB.Content = _CountDown.ToString();
            _CaptureBaseView.CountDownGrid.Visibility = Visibility.Visible;
            // A new timer is created on every start. A cancelled timer stops on its next tick,
            // once it sees _StopCaptureCountDownFlag, or here if a new countdown starts first.
            if (_CountDownTimer != null)
            {
                _CountDownTimer.Stop();
            }
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Normal);
            _CountDownTimer = timer;
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += CountDownTimer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Each tick first re-enables the manual mode grid, then stops if cancelled or if the view
        /// is gone. Otherwise it counts down: from 3 the label shows 2, 1 and 0 on the first three
        /// ticks, and the fourth tick reaches -1, hides the grid, stops the timer and executes the
        /// capture command about four seconds after the start.
        /// </summary>
        private void CountDownTimer_Tick(object sender, EventArgs e)
        {
            if (this._CaptureBaseView != null)
                _CaptureBaseView.ManualModeGrid.IsEnabled = true;
            if (this._StopCaptureCountDownFlag || this._CaptureBaseView == null)
            {
                (sender as DispatcherTimer).Stop();
                _IsCaptureCountDown = false;
                return;
            }
            this._CountDown--;
            _CaptureBaseView.CountDownTB.Content = _CountDown.ToString();
            if (_CountDown == -1)
            {
                _CaptureBaseView.CountDownGrid.Visibility = Visibility.Hidden;
                (sender as DispatcherTimer).Stop();
                _IsCaptureCountDown = false;
                this.ImportDeviceDataModel.ImportPreWorkFailed = false;
                this.CaptureDeviceViewModel.CaptureVideoCommandModel.OnExecute(null, null);
            }
        }
	#endregion

	#region StopCapturePreWork
	protected override bool StopCatpurePreWork()
        {
            return StopCaptureCountDown();
        }

        /// <summary>
        /// Returns true only while a countdown is running. It only raises the flag; the next tick
        /// stops the timer and resets _IsCaptureCountDown, so a second call within that second also
        /// returns true.
        /// </summary>
        private bool StopCaptureCountDown()
        {
            if (_IsCaptureCountDown)
            {
                _CaptureBaseView.CountDownGrid.Visibility = Visibility.Hidden;
                this.ImportDeviceDataModel.ImportPreWorkFailed = true;
                _StopCaptureCountDownFlag = true;
                return true;
            }
            return false;
        }
	#endregion

	#region DeviceAdded
	protected override void DeviceAdded(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }

        /// <summary>
        /// Unlike the DSC plugin there is no view null check, so _CaptureBaseView has to exist when
        /// a first device arrives.
        /// </summary>
        private void DeviceAdded2(Object o)
        {
            MediaWebcamDevice webcamDevice = o as MediaWebcamDevice;
            if (webcamDevice != null)
            {
                AddDevice(webcamDevice);
            }

            if (this.ImportDeviceDataModel.DeviceList.Count == 1)
            {
                _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
            webcamDevice = null;
        }
	#endregion

	#region DeviceRemoved
	protected override void DeviceRemoved(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }
        private void DeviceRemoved2(Object o)
        {
            MediaWebcamDevice webcamDevice = o as MediaWebcamDevice;
            if (webcamDevice == null)
            {
                return;
            }

            DeviceRemoveBehavior(webcamDevice);

            webcamDevice = null;
        }
	#endregion

	#region ReLayoutView
	protected override void ReLayoutView()
        {
            base.ReLayoutView();
            _CaptureBaseView.PluginTB.Text = ResourceLoader.LoadString("IMPORTER_WEBCAM");
            // add sound setting view
            if (_SoundControlPanel == null)
            {
                // Panels are reused if present, and rebuilt after UnReLayoutView set them to null.
                _SoundControlPanel = new SoundControlPanel();
            }
            // Starts disabled; EnableCaptureControls later makes it follow the capture controls.
            _SoundControlPanel.IsEnabled = false ;
            CMixerControl.uvSetMicMuteStatus(false);
            _SoundControlPanel.VolumeControlSlider.Maximum = 10;
            // The value is read from the mixer before ValueChanged is attached, so this assignment
            // bypasses the handler, and the record volume is set explicitly with the same scaling.
            _SoundControlPanel.VolumeControlSlider.Value = CMixerControl.uvGetMicVolume();
            CMixerControl.uvSetRecVolumeAll((uint)(_SoundControlPanel.VolumeControlSlider.Value / _SoundControlPanel.VolumeControlSlider.Maximum * 65535));
            _SoundControlPanel.VolumeControlSlider.ValueChanged += MicVolumeControlSlider_ValueChanged;
            _SoundControlPanel.SoundIntensityProgress.Maximum = 17;
            // The meter listens from here on; monitoring starts as on a return to capture mode.
            voiceOver.callbackVolume += voiceOver_callbackVolume;
            CapturePluginChangeModeExtraWork(true);
            // Assigned after the handler is attached, so if it changes the value, the record
            // volume becomes 5 × 6553.5, truncated to 32767.
            _SoundControlPanel.VolumeControlSlider.Value = 5;
            _SoundControlPanel.SetValue(Grid.RowSpanProperty, 1);
            _CaptureBaseView.CaptureGrid.Children.Add(_SoundControlPanel);

            // add webcam setting view
            if (_WebcamSettingPanel == null)
            {
                _WebcamSettingPanel = new WebcamSettingPanel();
            }
            _WebcamSettingPanel.VideoFormatComboBox.ItemsSource = CaptureDeviceDataModel.VideoFormatList;
            _WebcamSettingPanel.QuailtyComboBox.ItemsSource = CaptureDeviceDataModel.QualityList;
            // Handlers are attached before both indices are set to 0, so when those assignments
            // change the selection they store the first format and quality in the data model.
            _WebcamSettingPanel.QuailtyComboBox.SelectionChanged += new SelectionChangedEventHandler(QuailtyComboBox_SelectionChanged);
            _WebcamSettingPanel.VideoFormatComboBox.SelectionChanged += new SelectionChangedEventHandler(VideoFormatComboBox_SelectionChanged);
            _WebcamSettingPanel.VideoFormatComboBox.SelectedIndex = 0;
            _WebcamSettingPanel.QuailtyComboBox.SelectedIndex = 0;
            _CaptureBaseView.SettingsPanel.SetContent(_WebcamSettingPanel);

            CaptureDeviceViewModel.CaptureVideoCommand cmd = CaptureDeviceViewModel.CaptureVideoCommandModel as CaptureDeviceViewModel.CaptureVideoCommand;
            cmd.CaptureVideoFailedNotify += new VoidDelegate(WebcamImportPlugin_CaptureVideoFailedNotify);
        }
        #endregion

        #region UnReLayoutView
        /// <summary>
        /// Reverses ReLayoutView. Removing handlers with new delegate instances works because
        /// delegates compare equal by target and method.
        /// </summary>
        protected override void UnReLayoutView()
        {
            CaptureDeviceViewModel.CaptureVideoCommand cmd = CaptureDeviceViewModel.CaptureVideoCommandModel as CaptureDeviceViewModel.CaptureVideoCommand;
            cmd.CaptureVideoFailedNotify -= new VoidDelegate(WebcamImportPlugin_CaptureVideoFailedNotify);
            CapturePluginChangeModeExtraWork(false);
            voiceOver.callbackVolume -= voiceOver_callbackVolume;
            if (_SoundControlPanel != null)
            {
                _SoundControlPanel.VolumeControlSlider.ValueChanged -= MicVolumeControlSlider_ValueChanged;
                _CaptureBaseView.CaptureGrid.Children.Remove(_SoundControlPanel);
            }
            _SoundControlPanel = null ;
            if (_WebcamSettingPanel != null)
            {
                // Clearing ItemsSource while the handler is still attached raises SelectionChanged
                // with index -1, so CurrentQuality becomes -1 and the quality value is kept.
                _WebcamSettingPanel.QuailtyComboBox.ItemsSource = null;
                _WebcamSettingPanel.QuailtyComboBox.SelectionChanged -= new SelectionChangedEventHandler(QuailtyComboBox_SelectionChanged);
                _WebcamSettingPanel.VideoFormatComboBox.ItemsSource = null;
                _WebcamSettingPanel.VideoFormatComboBox.SelectionChanged -= new SelectionChangedEventHandler(VideoFormatComboBox_SelectionChanged);
                _CaptureBaseView.SettingsPanel.RemoveContent(_WebcamSettingPanel);
            }
            _WebcamSettingPanel = null;
        }
        #endregion

	#region EnableCaptureControls
	protected override void EnableCaptureControls(bool bIsEnabled)
        {
            base.EnableCaptureControls(bIsEnabled);
            if (_SoundControlPanel != null)
            {
                _SoundControlPanel.IsEnabled = bIsEnabled;
            }
        }
	#endregion

	#region CaptureFAT324GAbortFunction
	/// <summary>
	/// Returns true in both cases; only while a capture is still running does it call
	/// ContinueCapture with the given hours, minutes and seconds.
	/// </summary>
	protected override bool CaptureFAT324GAbortFunction (uint h, uint m, uint s)
        {
            if (!GGDeviceIOManager.GetInstance().IsCapturing)
            {
                return true;
            }
            ContinueCapture(h, m, s);
            return true;
        }
	#endregion

	#region SetCaptureQuality
	protected override void SetCaptureQuality()
        {
            // Reads the combo box directly, so _WebcamSettingPanel has to exist, that is,
            // ReLayoutView has run.
            CaptureDeviceDataModel.CurrentQuality = _WebcamSettingPanel.QuailtyComboBox.SelectedIndex;
        }

	protected override void CreateViewModel()
	{
		_WebcamImportViewModel = new WebcamImportViewModel();
	}

	protected override void DeleteViewModel()
	{
		_WebcamImportViewModel = null;
	}
	#endregion
    }

    public class PreviewControlEnableConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] has to be a boxed bool and values[1] a boxed int, or the casts throw; the
        /// result is true only when the flag is set and the filtered count is positive.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool bEnablePreviewControl = (bool)values[0];
            if (!bEnablePreviewControl)
            {
                return false;
            }

            int iCountAfterFilter = (int)values[1];
            return ((iCountAfterFilter > 0));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class NextButtonEnableConverter : IMultiValueConverter
    {
        /// <summary>
        /// Disabled when there is nothing to show or on the last item: with 5 items, index 4 gives
        /// false and index 2 gives true.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int iCountAfterFilter = (int)values[0];
            if (iCountAfterFilter == 0)
            {
                return false;
            }
            int iSelectedIndex = (int)values[1];
            if (iSelectedIndex == iCountAfterFilter - 1)
            {
                return false;
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class PreviewButtonEnableConverter : IMultiValueConverter
    {
        /// <summary>
        /// Disabled when there is nothing to show or on the first item; index 0 gives false for any
        /// count.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int iCountAfterFilter = (int)values[0];
            if (iCountAfterFilter == 0)
            {
                return false;
            }
            int iSelectedIndex = (int)values[1];
            if (iSelectedIndex == 0)
            {
                return false;
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
