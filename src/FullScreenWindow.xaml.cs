/*
 * Shows any UI element modally in a window sized to the desktop, with an optional playback bar.
 * Domodal builds one static instance, fills it, mirrors the caller's previous/next buttons and
 * blocks in ShowDialog. CloseDialog sets the close flag so that OnClosing lets the window go, and
 * OnClosed then unhooks every handler, stops the volume timer, clears the bindings and raises the
 * static WindowClose event. Controller notifications are marshalled to the UI thread to move
 * SeekSlider, and the buttons drive the controller. The volume slider is polled from the mixer
 * each second and writes changes back.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.VolumeControl;
using Cyrofen.FensaVik.PluginCommon;
using System.Windows.Interop;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for FullScreenWindow.xaml
    /// </summary>
    public partial class FullScreenWindow : Window
    {
        /// <summary>
        /// Holds the single shown window; each Domodal call replaces it.
        /// </summary>
        private static FullScreenWindow _Instance;
        /// <summary>
        /// OnClosing cancels every close attempt until CloseDialog sets this.
        /// </summary>
        private static bool _CloseFlag = false;

        /// <summary>
        /// Protected, so windows come only from Domodal.
        /// </summary>
        protected FullScreenWindow()
        {
            InitializeComponent();

            // Adjust windwo height and width
            // Get window position in screen
            IntPtr hDesktopWnd = ScreenHelper.User32.GetDesktopWindow();

            // GetWindowRect on the desktop window yields the screen rectangle. For example, left 0
            // and right 1920 give a width of 1920.
            ScreenHelper.User32.RECT rect = new ScreenHelper.User32.RECT();
            ScreenHelper.User32.GetWindowRect(hDesktopWnd, ref rect);          

            this.Width = (double)(rect.right - rect.left);
            this.Height = (double)(rect.bottom - rect.top);

            hDesktopWnd = IntPtr.Zero;

            // Every handler hooked here is unhooked in OnClosed. The two full-screen buttons share
            // one handler, and so do the previous and next buttons.
            this.PreviewMouseDoubleClick += new MouseButtonEventHandler(FullScreenWindow_PreviewMouseDoubleClick);
            this.PreviewKeyDown += new KeyEventHandler(FullScreenWindow_PreviewKeyDown);
            this.FullScrennBt.Click += new RoutedEventHandler(FullScrennBt_Click);
            this.FullScrennBt2.Click += new RoutedEventHandler(FullScrennBt_Click);
    
            this.PlayContorlPlayBt.Click += new RoutedEventHandler(PlayContorlPlayBt_Click);
            this.PlayControlHomeBt.Click += new RoutedEventHandler(PlayControlHomeBt_Click);
            this.PlayContorlEndBt.Click += new RoutedEventHandler(PlayContorlEndBt_Click);
            this.StepBackwardBt.Click += new RoutedEventHandler(StepBackwardBt_Click);
            this.StepForwardBt.Click += new RoutedEventHandler(StepForwardBt_Click);

            this.PreviousItemBt.Click += new RoutedEventHandler(ChangePreviewItemBt_Click);
            this.NextItemBt.Click += new RoutedEventHandler(ChangePreviewItemBt_Click);

            this.SeekSlider.UpdateNotify += new UpdateNotityEventHandler(SeekSlider_UpdateNotify);
            
            this.VolumeControlSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(VolumeControlSlider_ValueChanged);
        }
        ~FullScreenWindow()
        {
        }



        /// <summary>
        /// With no controller and zero duration, the image border shows, and the null buttons leave
        /// previous and next disabled.
        /// </summary>
        public static void Domodal(UIElement uiElement, bool bShowControlBar)
        {
            Domodal(uiElement, bShowControlBar, null, null, null, 0, 0);
        }

        public static void Domodal(UIElement uiElement, bool bShowControlBar, IPlayback playBackController, Button nextBt, Button previousBt, ulong nDuration, ulong nValue)
        {
            // Reset before the new window exists, so an earlier CloseDialog cannot let this one
            // close by its title-bar button.
            _CloseFlag = false;

            _Instance = new FullScreenWindow();
            // check whether show control bar.
            _Instance.ShowControlBar(bShowControlBar);


            _Instance.SetContentElement(uiElement, playBackController, nDuration, nValue);
            _Instance.SetPreNextBtBinding(nextBt, previousBt);

            _Instance.Owner = Application.Current.MainWindow;
          
            // Set before ShowDialog, because ShowDialog returns only once the window has closed.
            FullScreenWindow.IsOpened = true;

            _Instance.ShowDialog();
        }

        public static void UpdateControlStatus(ulong nDuration, ulong nValue, IPlayback playBackController)
        {
            // Does nothing when no window is open.
            if (_Instance != null)
            {
                _Instance.SetControlStatus(nDuration, nValue, playBackController);
            }
        }
        public static void CloseDialog()
        {
            // The flag is set before Close so that OnClosing does not cancel the close.
            _CloseFlag = true;
            FullScreenWindow.IsOpened = false;
            if (_Instance != null)
            {
                _Instance.Close();
            }
            _Instance = null;
        }

        /// <summary>
        /// like closedialog, but don't call close function
        /// </summary>
        public static void Clean()
        {
            // Only forgets the instance and clears IsOpened. No window is closed and the close
            // flag is left as is, so CloseDialog and UpdateControlStatus no longer reach an old
            // window.
            FullScreenWindow.IsOpened = false;
            _Instance = null;
        }

        #region class member
        /// <summary>
        /// While false, queued playback notifications are dropped by SetSeekSliderPos.
        /// </summary>
        public static bool IsOpened
        {
            get;
            set;
        }
        /// <summary>
        /// Set by SetContentElement, swapped by SetControlStatus and cleared in OnClosed.
        /// </summary>
        IPlayback _PlayBackController = null;

        void FullScrennBt_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            // Collection runs after the window has released its content and handlers.
            GC.Collect();
        }

        

        void FullScreenWindow_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click that lands on an Image closes the window.
            if (e.OriginalSource is Image)
            {
                CloseDialog();
                GC.Collect();
            }
        }
        void FullScreenWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseDialog();
                GC.Collect();

                e.Handled = true;
            }
        }

        void ShowControlBar(bool bShow)
        {
            // Hidden, unlike Collapsed, keeps the bar's layout space.
            this.PreviewControllers.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Created in SetContentElement and stopped in OnClosed.
        /// </summary>
        DispatcherTimer _UpdateVolumeTimer;
        /// <summary>
        /// The caller's buttons: clicks here are forwarded to them, and their enabled state is
        /// mirrored.
        /// </summary>
        Button _PreviousItemBt;
        Button _NextItemBt;

        /// <summary>
        /// Mirrors the enabled state of the caller's next and previous buttons onto this window's
        /// buttons; when either is null no binding is made and this window's buttons are disabled.
        /// </summary>
        void SetPreNextBtBinding(Button nextItemBt, Button previousItemBt)
        {
            _PreviousItemBt = previousItemBt;
            _NextItemBt = nextItemBt;

            if (_PreviousItemBt == null || _NextItemBt == null)
            {
                NextItemBt.IsEnabled = PreviousItemBt.IsEnabled = false;
                return;
            }
            // The binding follows the caller's button, so this button enables and disables with
            // it.
            Binding nextEnabledBinding = new Binding("IsEnabled");
            nextEnabledBinding.Source = _NextItemBt;
            NextItemBt.SetBinding(Button.IsEnabledProperty, nextEnabledBinding);

            Binding previousEnabledBinding = new Binding("IsEnabled");
            previousEnabledBinding.Source = _PreviousItemBt;
            PreviousItemBt.SetBinding(Button.IsEnabledProperty, previousEnabledBinding);
        }

        void RemovePreNextBtBinding()
        {
            // The bindings are cleared before the buttons are forced off; otherwise they would
            // keep tracking the caller's buttons.
            BindingOperations.ClearBinding(NextItemBt, Button.IsEnabledProperty);
            BindingOperations.ClearBinding(PreviousItemBt, Button.IsEnabledProperty);
            NextItemBt.IsEnabled = PreviousItemBt.IsEnabled = false;
        }
        #endregion

        #region methods

        /// <summary>
        /// Duration picks the view: a positive value shows the video border, and zero shows the
        /// image border.
        /// </summary>
        void SetContentElement(UIElement element, IPlayback playBackController, ulong nDuration, ulong nValue)
        {
            this.ContentBorder.Child = element;
            // Init Video Preview Control.
            _PlayBackController = playBackController;
            if (_PlayBackController != null)
            {
                // Because _PlayBackController already equals the argument, SetControlStatus skips
                // its swap branch, and the single subscription is made on the next line.
                SetControlStatus(nDuration, nValue, _PlayBackController);
                _PlayBackController.PlaybackStatusChangeNotify += new PlaybackEventHandler(_PlayBackController_PlaybackStatusChangeNotify);
            }
            // nDuration is unsigned, so "<= 0" means exactly zero.
            this.VideoBorder.Visibility = (nDuration > 0) ? Visibility.Visible : Visibility.Hidden;
            this.ImageBorder.Visibility = (nDuration <= 0) ? Visibility.Visible : Visibility.Hidden;

            // Init slider
            UInt32 curVol, maxVol, reserved;
            CMixerControl.uvGetVolume(out curVol, out maxVol, out reserved);
            // The slider range is the mixer's own maximum, so slider values map directly to
            // volume.
            this.VolumeControlSlider.Maximum = maxVol;
            this.VolumeControlSlider.Value = curVol;

            _UpdateVolumeTimer = new DispatcherTimer(DispatcherPriority.Normal);
            // Polls once per second so that volume changes made elsewhere appear on the slider.
            _UpdateVolumeTimer.Interval = new TimeSpan(0, 0, 1);
            _UpdateVolumeTimer.Tick += new EventHandler(_UpdateVolumeTimer_Tick);
            _UpdateVolumeTimer.Start();
        }

        void SetControlStatus(ulong nDuration, ulong nValue, IPlayback playBackController)
        {
            // Update value, duration
            if (nDuration > 0)
            {
                this.SeekSlider.Maximum = nDuration;
                this.SeekSlider.Value = nValue;
                this.SeekSlider.SetValue(nValue);

                // The old controller is unsubscribed before the new one is hooked, so only the
                // current controller moves the slider. Removing with a new delegate works because
                // delegates compare by target and method.
                if (_PlayBackController == null || _PlayBackController != playBackController)
                {
                    if (_PlayBackController != null && _PlayBackController != playBackController)
                    {
                        _PlayBackController.PlaybackStatusChangeNotify -= new PlaybackEventHandler(_PlayBackController_PlaybackStatusChangeNotify);
                    }

                    _PlayBackController = playBackController;
                    _PlayBackController.PlaybackStatusChangeNotify += new PlaybackEventHandler(_PlayBackController_PlaybackStatusChangeNotify);
                }

                bool bIsPlaying = _PlayBackController.IsPlaying;
                PlayContorlPlayBt.IsChecked = bIsPlaying;
                // The tooltip names the action the next click performs.
                this.PlayContorlPlayBt.ToolTip = bIsPlaying ? CommonResourceLoader.LoadString("COMMON_PLAYBACK_PAUSE") : CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
            }
            this.VideoBorder.Visibility = (nDuration > 0) ? Visibility.Visible : Visibility.Hidden;
            this.ImageBorder.Visibility = (nDuration <= 0) ? Visibility.Visible : Visibility.Hidden;
        }
        void _UpdateVolumeTimer_Tick(object sender, EventArgs e)
        {
            int volume =  CMixerControl.uvGetVolume();
            // Setting Value raises ValueChanged only when the value differs, and that handler
            // writes the same volume back to the mixer.
            this.VolumeControlSlider.Value = volume;
        }
        #endregion

        #region Slider control
        void VolumeControlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates; for example, 37.8 sets volume 37.
            CMixerControl.uvSetVolume((int)e.NewValue);
        }
        /// <summary>
        /// Moves both the controller and the slider, then shows the play button as stopped with the
        /// Play tooltip.
        /// </summary>
        void SetPlayControllerPosition(uint nPos)
        {
            _PlayBackController.Position = nPos;
            this.SeekSlider.SetValue(nPos);
            PlayContorlPlayBt.IsChecked = false;

            this.PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
        }

        #region event hanlder
        void _PlayBackController_PlaybackStatusChangeNotify(object sender, PlaybackEventArgs e)
        {
            // Notifications may arrive off the UI thread, so they are queued to the dispatcher at
            // Send priority with the args passed as an object.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Cyrofen.FensaVik.DeviceIOWrapper.VoidOneDelegate(SetSeekSliderPos), e);
        }

        void SetSeekSliderPos(object o)
        {
            // Calls queued before the window closed can run afterwards, so they stop here.
            if (!FullScreenWindow.IsOpened)
            {
                return;
            }

            // Args of any other type are ignored.
            PlaybackStatusChangeNotifyArgs e = o as PlaybackStatusChangeNotifyArgs;
            if (null != e)
            {
                this.SeekSlider.SetValue(e.Param01);
                // on play end recive next
                if (e.Status == PlaybackStatus.PlaybackEnd)
                {
                    PlayContorlPlayBt.IsChecked = false;
                    this.PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
                }
            }
        }
        void PlayContorlPlayBt_Click(object sender, RoutedEventArgs e)
        {
            if (_PlayBackController.IsPlaying)
            {
                _PlayBackController.PlayEnd(PlayEndAction.Pause);
                this.PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
            }
            else
            {
                // Resumes from the current position.
                _PlayBackController.PlayBegin(_PlayBackController.Position, -1);
                this.PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PAUSE");
            }
        }
        void PlayControlHomeBt_Click(object sender, RoutedEventArgs e)
        {
            // Seek to begining.
            SetPlayControllerPosition(0);
        }
        void PlayContorlEndBt_Click(object sender, RoutedEventArgs e)
        {
            // Seek To End
            SetPlayControllerPosition((uint)this.SeekSlider.Maximum);
        }
        void StepBackwardBt_Click(object sender, RoutedEventArgs e)
        {
            // Seek previous frame
            if (_PlayBackController.Position > 0)
            {
                uint pos = _PlayBackController.Position - 1;
                SetPlayControllerPosition(pos);
            }
        }
        void StepForwardBt_Click(object sender, RoutedEventArgs e)
        {
            //Seek next frame 
            if (_PlayBackController.Position < _PlayBackController.Duration - 1)
            {
                uint pos = _PlayBackController.Position + 1;
                SetPlayControllerPosition(pos);
            }
        }

        void ChangePreviewItemBt_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons share this handler, so the sender tells them apart. The click is
            // re-raised on the caller's matching button, which does the actual item change.
            if (sender == this.PreviousItemBt)
            {
                _PreviousItemBt.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            else
            {
                _NextItemBt.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }
        void SeekSlider_UpdateNotify(object sender, UpdateNotifyEventArgs e)
        {
            // The slider value is truncated to a whole position.
            SetPlayControllerPosition((uint)e.NewValue);
        }

        #endregion

        #endregion

        #region event override
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Any close not started by CloseDialog, such as the title-bar button, is cancelled.
            if (!_CloseFlag)
            {
                // stop someone cancel it. let us never close by x button
                e.Cancel = true;
            }
            base.OnClosing(e);
        }
        protected override void OnClosed(EventArgs e)
        {
            // Undoes the constructor's wiring so the static instance holds no handlers.
            FullScreenWindow.IsOpened = false;
            this.PreviewMouseDoubleClick -= new MouseButtonEventHandler(FullScreenWindow_PreviewMouseDoubleClick);
            this.PreviewKeyDown -= new KeyEventHandler(FullScreenWindow_PreviewKeyDown);
            this.FullScrennBt.Click -= new RoutedEventHandler(FullScrennBt_Click);
            this.FullScrennBt2.Click -= new RoutedEventHandler(FullScrennBt_Click);
  

            this.PlayContorlPlayBt.Click -= new RoutedEventHandler(PlayContorlPlayBt_Click);
            this.PlayControlHomeBt.Click -= new RoutedEventHandler(PlayControlHomeBt_Click);
            this.PlayContorlEndBt.Click -= new RoutedEventHandler(PlayContorlEndBt_Click);
            this.StepBackwardBt.Click -= new RoutedEventHandler(StepBackwardBt_Click);
            this.StepForwardBt.Click -= new RoutedEventHandler(StepForwardBt_Click);

            this.PreviousItemBt.Click -= new RoutedEventHandler(ChangePreviewItemBt_Click);
            this.NextItemBt.Click -= new RoutedEventHandler(ChangePreviewItemBt_Click);

            this.SeekSlider.UpdateNotify -= new UpdateNotityEventHandler(SeekSlider_UpdateNotify);
          
            this.VolumeControlSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(VolumeControlSlider_ValueChanged);

            if (_PlayBackController != null)
            {
                _PlayBackController.PlaybackStatusChangeNotify -= new PlaybackEventHandler(_PlayBackController_PlaybackStatusChangeNotify);
            }
            _PlayBackController = null;

            if (_UpdateVolumeTimer != null)
            {
                _UpdateVolumeTimer.Stop();
                _UpdateVolumeTimer.Tick -= new EventHandler(_UpdateVolumeTimer_Tick);
            }
            _UpdateVolumeTimer = null;

            // The fields are dropped first; the bindings are then cleared and both buttons
            // disabled.
            _NextItemBt = _PreviousItemBt = null;
            RemovePreNextBtBinding();
            
            // Detaching the content lets the same element be placed in another parent, since a WPF
            // element can have only one parent.
            this.ContentBorder.Child = null;

            if (WindowClose != null)
            {
                // Raised last, after cleanup, so handlers see a window that is already closed.
                WindowClose();
            }

            base.OnClosed(e);
        }
        #endregion

        #region event hanlder
        /// <summary>
        /// Static, so subscribers persist across windows until they unsubscribe.
        /// </summary>
        public static event FullScreenWindowCloseEventHandler WindowClose;
        #endregion
    }
}
