namespace Cyrofen.FensaVik.MediaImporter
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Cyrofen.FensaVik.DeviceIOWrapper;
    using Cyrofen.FensaVik.PluginCommon;
    using UnifiedDeviceIOLib;

    /// <summary>
    /// The album lookups (CD-Text, then FreeDB), the track preview and the panel that adds the
    /// ripped tracks to the library.
    /// </summary>
    public partial class AudioDiscImportPlugin
    {
        /// <summary>
        /// The rip device of the current drive, with the album-status and play-end handlers on it.
        /// The handlers move when the drive changes and come off in OnCleanup.
        /// </summary>
        private DeviceIORipCDDevice _ripDevice;

        private DeviceIORipCDDevice GetRipDevice()
        {
            DeviceIORipCDDevice device = (GetDataModel().CurrentMediaDevice == null) ? null
                : GetDataModel().CurrentMediaDevice.DeviceIODevice as DeviceIORipCDDevice;
            if (device != _ripDevice)
            {
                this.ReleaseRipDevice();
                if (device != null)
                {
                    device.NotifyUpdateAlbumInfo += device_NotifyUpdateAlbumInfo;
                    device.NotifyPlayEnd += device_NotifyPlayEnd;
                }
                _ripDevice = device;
            }
            return device;
        }

        private void ReleaseRipDevice()
        {
            if (_ripDevice != null)
            {
                _ripDevice.NotifyUpdateAlbumInfo -= device_NotifyUpdateAlbumInfo;
                _ripDevice.NotifyPlayEnd -= device_NotifyPlayEnd;
            }
            _ripDevice = null;
        }

        #region Album lookups
        /// <summary>
        /// Started by EnumComplete while the busy cursor is still up; the device answers through
        /// device_NotifyUpdateAlbumInfo.
        /// </summary>
        private void GetCDText()
        {
            TraceEx.WriteInfo("Get CDText", "ImportAudioDisc");
            DeviceIORipCDDevice device = this.GetRipDevice();
            if (device == null)
            {
                this.LeaveBusyCursor();
                return;
            }
            device.GetCDText();
        }

        private void GetFreeDBInfo()
        {
            TraceEx.WriteInfo("Get FreeDB", "ImportAudioDisc");
            DeviceIORipCDDevice device = this.GetRipDevice();
            if (device == null)
            {
                this.LeaveBusyCursor();
                return;
            }
            device.GetFreeDBInfo();
        }

        /// <summary>
        /// data is a boxed bool: true when CD-Text was found. FreeDB runs next when it is on and
        /// not done yet; otherwise the busy cursor is released.
        /// </summary>
        private void GetCDTextComplete(object data)
        {
            if (this._AudioDiscImportView == null)
            {
                this.LeaveBusyCursor();
                return;
            }
            this._getCDTextDone = true;
            if ((bool)data)
            {
                this.UpdateEnumObject();
            }

            if (!this._getFreeDBDone && GetDataModel().GetFreeDB)
            {
                this.GetFreeDBInfo();
            }
            else
            {
                this.LeaveBusyCursor();
            }
        }

        /// <summary>
        /// data is a boxed bool: true when FreeDB found the disc. It is the last lookup.
        /// </summary>
        private void GetFreeDBComplete(object data)
        {
            if (this._AudioDiscImportView == null)
            {
                this.LeaveBusyCursor();
                return;
            }
            this._getFreeDBDone = true;
            if ((bool)data)
            {
                this.UpdateEnumObject();
            }
            this.LeaveBusyCursor();
        }
        #endregion

        #region Preview
        /// <summary>
        /// A press on a row's play button plays that row's track, or stops it when it is the one
        /// playing. The press is handled here, so the button does not toggle itself and the
        /// selection stays; SetPlayButtonStatus shows the state on the button.
        /// </summary>
        private void AudioListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject element = e.OriginalSource as DependencyObject;
            while (element != null && !(element is ToggleButton))
            {
                element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }

            // The selection check boxes are toggle buttons too; only the play button is taken.
            ToggleButton playButton = (element is CheckBox) ? null : element as ToggleButton;
            ImportAudioItem item = (playButton == null) ? null : playButton.DataContext as ImportAudioItem;
            if (item == null)
            {
                return;
            }
            e.Handled = true;

            bool bStopOnly = _isPlaying && _playIndex == item.TitleIndex;
            this.StopPlayBack();
            DeviceIORipCDDevice device = this.GetRipDevice();
            if (bStopOnly || device == null)
            {
                return;
            }

            _currentPlayButton = playButton;
            _playIndex = item.TitleIndex;
            this.SetPlayButtonStatus(false);
            device.PlayTrack(_playIndex);
        }

        private void StopPlayBack()
        {
            if (!_isPlaying)
            {
                return;
            }
            if (_ripDevice != null)
            {
                _ripDevice.StopPlay();
            }
            this.SetPlayButtonStatus(true);
        }

        /// <summary>
        /// The track ended by itself; raised off the UI thread.
        /// </summary>
        private void device_NotifyPlayEnd()
        {
            Application.Current.Dispatcher.BeginInvoke(
                       System.Windows.Threading.DispatcherPriority.Background,
                       new VoidOneDelegate(SetPlayButtonStatus), true);
        }
        #endregion

        #region Add to library
        /// <summary>
        /// The panel that adds the ripped tracks to the library takes the settings column, whose
        /// panel is hidden, while the rest of the page stays disabled; its OK button closes the
        /// importer.
        /// </summary>
        protected override void CreateAddImportItemToMLEPanel()
        {
            base.CreateAddImportItemToMLEPanel();
            _AddImportItemToMLEPanel.OKButton.Click += OKButton_Click;

            _AudioDiscImportView.IsEnabled = true;
            _AudioDiscImportView.LayoutRoot.IsEnabled = _AudioDiscImportView.SettingsContent.IsEnabled = false;
            _AudioDiscImportView.SettingsContent.Visibility = Visibility.Hidden;
            _AudioDiscImportView.LayoutRoot2.Children.Add(_AddImportItemToMLEPanel);
        }

        private void RemoveAddImportItemToMLEPanel()
        {
            if (_AddImportItemToMLEPanel != null)
            {
                _AddImportItemToMLEPanel.OKButton.Click -= OKButton_Click;
                _AudioDiscImportView.LayoutRoot2.Children.Remove(_AddImportItemToMLEPanel);
            }
            _AddImportItemToMLEPanel = null;
        }
        #endregion
    }
}
