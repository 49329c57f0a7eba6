/*
 * Previews one captured item. An image is shown in an Image element, and a video plays in a
 * DeviceIOPlayControl. That control is created lazily, added to the preview grid, and torn down by
 * ClosePreviewControl before each new Open. SelectedImage holds the image path and stays empty for
 * video, which is how both full-screen handlers tell the two apart. Buttons and the seek slider
 * move the player through SetPlayControllerPosition, while playback status notifications are
 * marshalled to the dispatcher to move the slider and reset the play button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;

using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for PlayControlPanel.xaml
    /// </summary>
    public partial class PlayControlPanel : UserControl
    {
        #region Functions

        public PlayControlPanel()
        { 
            InitializeComponent();
            // Handlers are wired in code after InitializeComponent, which must run first so the
            // named buttons and slider exist.
            BackCaptureBT.Click+=new RoutedEventHandler(BackCaptureBT_Click);
            PlayContorlPlayBt.Click+=new RoutedEventHandler(PlayContorlPlayBt_Click);
            PlayControlHomeBt.Click+=new RoutedEventHandler(PlayControlHomeBt_Click);
            PlayContorlEndBt.Click+=new RoutedEventHandler(PlayContorlEndBt_Click);
            StepBackwardBt.Click+=new RoutedEventHandler(StepBackwardBt_Click);
            StepForwardBt.Click+=new RoutedEventHandler(StepForwardBt_Click);
            FullScrennBt.Click+=new RoutedEventHandler(FullScrennBt_Click);
            SeekSlider.UpdateNotify += new UpdateNotityEventHandler(SeekSlider_UpdateNotify);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Defaults to an empty string, which the panel reads as no image shown.
        /// </summary>
        public static readonly DependencyProperty SelectedImageProperty =
                          DependencyProperty.Register("SelectedImage", typeof(string),
                              typeof(PlayControlPanel), new UIPropertyMetadata(""));

        private string _CurrentPath = string.Empty;

        [System.ComponentModel.Category("Cyrofen Category")]
        public string SelectedImage
        {
            get { return (string)GetValue(SelectedImageProperty); }
            set { SetValue(SelectedImageProperty, value); }
        }
        #endregion
        
        #region Properties

        public string CurrentPath
        {
            get { return _CurrentPath; }
        }

        #endregion

        #region Functions

        public void Open(ImportCaptureItem captureItem)
        {
            // The previous player is always closed first, so the code below starts with no player
            // control.
            ClosePreviewControl();

            if (null == captureItem)
            {
                _CurrentPath = string.Empty;
                SelectedImage = string.Empty;
                CaptureImage.Source = null; 
                VolumeControlSlider.Visibility = Visibility.Collapsed;
                // With no item, everything resets and the playback controls are hidden and
                // disabled, including full screen.
                ControlStackPanel.Visibility = ControlBorder.Visibility = SeekSlider.Visibility = Visibility.Hidden;
                VolumeStackPanel.IsEnabled = ControlStackPanel.IsEnabled = SeekSlider.IsEnabled = FullScrennBt.IsEnabled = false;
                return;
            }

            _CurrentPath = captureItem.FileName;
            bool isImageFile = captureItem.MediaType == _EFileMediaType.IMAGE;

            // Images collapse the volume slider; video sets it Hidden, so it keeps its layout
            // space while staying invisible.
            VolumeControlSlider.Visibility = isImageFile ? Visibility.Collapsed : Visibility.Hidden;
            ControlStackPanel.Visibility = ControlBorder.Visibility = SeekSlider.Visibility = isImageFile ? Visibility.Hidden : Visibility.Visible;
            VolumeStackPanel.IsEnabled = ControlStackPanel.IsEnabled = SeekSlider.IsEnabled  = !isImageFile;
            FullScrennBt.IsEnabled =  true;

            if (isImageFile)
            {
                SelectedImage = captureItem.FileName;

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads the whole image while EndInit runs, so the file is not held open
                // afterward.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.CreateOptions = BitmapCreateOptions.None;
                bitmapImage.UriSource = new Uri(captureItem.FileName, UriKind.RelativeOrAbsolute);
                bitmapImage.EndInit();
                CaptureImage.Source = bitmapImage;
            }
            else
            {
                SelectedImage = string.Empty;
                CaptureImage.Source = null;                 
                // Reading the property here creates a fresh player, since ClosePreviewControl
                // cleared the previous one.
                DeviceIOPlayControl.Open(_CurrentPath, false);
                // Positions run from 0 to Duration - 1, e.g. a Duration of 300 gives a slider
                // range of 0 to 299.
                SeekSlider.Maximum = DeviceIOPlayControl.Duration - 1;
                SeekSlider.SetValue(0);
                // Marks a new item so that a Stopped notification arriving before Inited does not
                // reset the play button.
                _NewItem = true;
                PlayContorlPlayBt.IsChecked = true;
                PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PAUSE");
                // Raising Click runs PlayContorlPlayBt_Click, which calls Play when the player is
                // not playing.
                PlayContorlPlayBt.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

            // Full-screen controls get a zero range and position for images.
            FullScreenWindow.UpdateControlStatus(isImageFile? 0 : SeekSlider.Maximum, isImageFile? 0 : SeekSlider.Value, DeviceIOPlayControl);
        }

        /// <summary>
        /// After full screen closes, a video's slider and play button are resynced to the player,
        /// since playback may have moved or changed state there; images need nothing.
        /// </summary>
        public void FullScreenClosed()
        {
            if (!string.IsNullOrEmpty(SelectedImage))
            {
                return;
            }

            SeekSlider.SetValue(DeviceIOPlayControl.Position);
            bool isPlaying = DeviceIOPlayControl.IsPlaying;
            PlayContorlPlayBt.IsChecked = isPlaying;
            PlayContorlPlayBt.ToolTip = isPlaying ? CommonResourceLoader.LoadString("COMMON_PLAYBACK_PAUSE") : CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
        }

        #endregion

        #region PlayControl functions

        private DeviceIOPlayControl DeviceIOPlayControl
        {
            get
            {
                if (null == _DeviceIOPlayControl)
                {
                    _DeviceIOPlayControl = new DeviceIOPlayControl();
                    _DeviceIOPlayControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    _DeviceIOPlayControl.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    // The field is already set at this point, so reading the property here returns
                    // the new control instead of creating another.
                    DeviceIOPlayControl.Init();
                    DeviceIOPlayControl.PlaybackStatusChangeNotify += new PlaybackEventHandler(PlaybackController_PlaybackStatusChangeNotify);
                    PreivewContentGrid.Children.Add(_DeviceIOPlayControl);
                }

                return _DeviceIOPlayControl;
            }
        }

        public void ClosePreviewControl()
        {
            CaptureImage.Source = null;

            if (null != _DeviceIOPlayControl)
            {
                DeviceIOPlayControl.Close();
                DeviceIOPlayControl.UnInit();
                DeviceIOPlayControl.PlaybackStatusChangeNotify -= new PlaybackEventHandler(PlaybackController_PlaybackStatusChangeNotify);
                PreivewContentGrid.Children.Remove(_DeviceIOPlayControl);
            }

            _DeviceIOPlayControl = null;

            System.GC.Collect();
        }

        DeviceIOPlayControl _DeviceIOPlayControl = null;
        /// <summary>
        /// True from opening a video until the player reports Inited.
        /// </summary>
        bool _NewItem;

        private void BackCaptureBT_Click(object sender, RoutedEventArgs e)
        {
            ClosePreviewControl();
        }

        private void PlayContorlPlayBt_Click(object sender, RoutedEventArgs e)
        {
            if (DeviceIOPlayControl.IsPlaying)
            {
                DeviceIOPlayControl.PlayEnd(PlayEndAction.PlayPause);
                PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
            }
            else
            {
                DeviceIOPlayControl.Play();
                PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PAUSE");
            }
        }

        /// <summary>
        /// Seeks the player and moves the slider to the same position, then shows the play button
        /// unchecked with the play tooltip.
        /// </summary>
        private void SetPlayControllerPosition(uint nPos)
        {
            DeviceIOPlayControl.Position = nPos;
            SeekSlider.SetValue(nPos);
            PlayContorlPlayBt.IsChecked = false;
            PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
        }

        private void PlayControlHomeBt_Click(object sender, RoutedEventArgs e)
        {
            SetPlayControllerPosition(0);

        }

        private void PlayContorlEndBt_Click(object sender, RoutedEventArgs e)
        {
            SetPlayControllerPosition((uint)SeekSlider.Maximum);
        }

        private void StepBackwardBt_Click(object sender, RoutedEventArgs e)
        {
            // Position is unsigned, so this guard keeps 0 - 1 from wrapping around to the largest
            // uint.
            if (DeviceIOPlayControl.Position > 0)
            {
                uint pos = DeviceIOPlayControl.Position - 1;
                SetPlayControllerPosition(pos);
            }
        }

        private void StepForwardBt_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the last position, e.g. with Duration 300 a step from 298 reaches 299, and
            // a step from 299 does nothing.
            if (DeviceIOPlayControl.Position < DeviceIOPlayControl.Duration - 1)
            {
                uint pos =DeviceIOPlayControl.Position + 1;                
                SetPlayControllerPosition(pos);
            }
        }

        private void FullScrennBt_Click(object sender, RoutedEventArgs e)
        {
            // Clears PreviewContentPanel's content before the preview grid is passed to
            // FullScreenWindow.Domodal. The player, the item navigation buttons and the slider
            // range go with it, or zeros for an image.
            PreviewContentPanel.Content = null;
            bool isVideo = string.IsNullOrEmpty(SelectedImage);
            FullScreenWindow.Domodal(PreivewContentGrid, true, DeviceIOPlayControl, NextItemBT, PreItemBT, isVideo ? SeekSlider.Maximum : 0, isVideo ? SeekSlider.Value : 0);
        }

        private void SeekSlider_UpdateNotify(object sender, UpdateNotifyEventArgs e)
        {
            // A slider update seeks the player to the new value, truncated to a whole position.
            SetPlayControllerPosition((uint)e.NewValue);
        }

        private void PlaybackController_PlaybackStatusChangeNotify(object sender, PlaybackEventArgs e)
        {
            // BeginInvoke queues SetSeekSliderPos on the application dispatcher at Send priority,
            // so the slider and button change only on that dispatcher's thread, whichever thread
            // raised the notification.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new VoidOneDelegate(SetSeekSliderPos), e);
        }

        /// <summary>
        ///Important function to deal with slider bar and play/end button
        ///</summary>
        private void SetSeekSliderPos(object o)
        {
            // Arguments of any other type are ignored; Param01 carries the position the slider
            // moves to.
            PlaybackStatusChangeNotifyArgs e = o as PlaybackStatusChangeNotifyArgs;
            if (null != e)
            {
                SeekSlider.SetValue(e.Param01);

                if (e.Status == PlaybackStatus.ePlayback_Stopped && !_NewItem)
                {
                    //audio play finished, end check dual player
                    PlayContorlPlayBt.IsChecked = false;
                    PlayContorlPlayBt.ToolTip = CommonResourceLoader.LoadString("COMMON_PLAYBACK_PLAY");
                }
                else if (e.Status == PlaybackStatus.ePlayback_Inited)
                {
                    // Initialization clears the new-item flag, so later Stopped notifications
                    // reset the play button.
                    _NewItem = false;
                }
            }
        }

        #endregion
    
    }
}
