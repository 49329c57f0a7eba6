/*
 * Imports media from camcorder devices: it keeps only devices whose category mask includes the
 * camcorder bit, both from the initial device list and from hot-plug notifications, and adds them
 * to the device list model. Choosing a device in the combo box runs SetCurrentDevice, which resets
 * the item panel, waits for enumeration to stop, clears the items, releases the device, picks file
 * or DVD mode and starts a new enumeration. Add and remove notifications are handed to the UI
 * dispatcher before they touch any control. Feature status decides both D2D and the auto-subtitle
 * flag, and that flag also decides whether the time-code checkbox can be seen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using Cyrofen.FensaVik.SharedUI;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;
using System.IO;
using System.Windows.Interop;
using UnifiedDeviceIOLib;
using Visibility = System.Windows.Visibility;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "FE319B8A-7D18-4823-8D42-0F8CB64E6F2D")]
    public class CamcorderImportPlugin : FileD2DPlugin
    {

        /// <summary>
        /// Set together with _EnableD2D in CheckIsEnableD2D; while false, ImportLocationTypeChanged
        /// keeps the time-code checkbox hidden.
        /// </summary>
        protected bool _IsAutoSubTitle;

        #region D2D
        /// <summary>
        /// Enables 'D2D' and the auto subtitle when the premium 'D2D' feature is enabled.
        /// </summary>
        protected override void CheckIsEnableD2D()
        {
            // Both flags are cleared first, so every early return leaves D2D and auto subtitle
            // off.
            _EnableD2D = _IsAutoSubTitle = false;

            // With no PASM service no feature can be queried, so both features stay off.
            if (_appService.PASMService == null)
                return;

            ePASM_FEATURE_STATUS eStatus;
            _appService.PASMService.FindFeatureStatus("ICM-D2D", out eStatus);
            // Any status other than enabled for "ICM-D2D" returns here with both flags still
            // false.
            if (eStatus != ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_ENABLED)
                return;

            _appService.PASMService.FindFeatureStatus("IC-D2D-AUTO_SUBTITLE", out eStatus);
            // Once "ICM-D2D" is enabled, both flags are turned on together.
            _EnableD2D = _IsAutoSubTitle = true;
        }
        #endregion D2D

        #region event handle
        protected override void ImportLocationTypeChanged()
        {
            base.ImportLocationTypeChanged();

            // The time-code checkbox is hidden when importing to an event and shown otherwise, but
            // the check below can still hide it.
            _MediaItemImportView.SelectItemPanel.ImportTimeCodeCheckBox.Visibility = IsToEvent ? Visibility.Hidden : Visibility.Visible;

            // Without auto subtitle the checkbox stays hidden, whatever the location type.
            if (!_IsAutoSubTitle)
            {
                this._MediaItemImportView.SelectItemPanel.ImportTimeCodeCheckBox.Visibility = Visibility.Hidden;
            }
        }
        #endregion event handle

        #region constructor
        public CamcorderImportPlugin()
            : base()
        {
            // Imports go to the user's videos folder unless another folder is chosen.
            _DefaultImportFolder = EnvironmentHelper.GetMyVideos();

            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_HDD");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_HDD");
            
            // Relative pack URI into the MediaImporter assembly's resources.
            _thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromCamcorder.png", UriKind.RelativeOrAbsolute));
        }
        #endregion constructor

        /// <summary>
        /// Add Camcorder Device
        /// </summary>
        /// <param name="camcorderDevice"></param>
        public void AddDevice(MediaDevice camcorderDevice)
        {
            // Makes no category test of its own; GetDevices and DeviceAdded2 filter before they
            // call it.
            ImportDeviceDataModel.DeviceList.Add(camcorderDevice);
        }

        /// <summary>
        /// The order matters: playback stops and the panel is reset, then enumeration must finish
        /// before the list is cleared, and only then is the new device recorded, released and
        /// enumerated. A null device is still recorded as current and shows the no-files text, and
        /// no enumeration starts.
        /// </summary>
        protected void SetCurrentDevice(MediaDevice camcorderDevice)
        {
            StopPlay();
            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            _MediaItemImportView.SelectItemPanel.EnableControl(false);
            this._MediaItemImportView.SelectItemPanel.MediaListBox.SetScrollOffset(0);
            _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = false;  //disable import button

            ImportDVDHelper.GetInstance().ClearTitleCheckBox();
            // wait until the enumeration is complete
            WaitStopEnumingObject();
            // no enumerating thread is running, so the media item list can be cleared
            PluginClearMediaItemList(0.0);

            ImportDeviceDataModel.CurrentMediaDevice = camcorderDevice;

            //make sure UnInit will called to prevent DVD reader lock the DVD well
            GGDeviceIOManager.GetInstance().UnInitSpecificDevice(camcorderDevice);

            if (camcorderDevice != null)
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Hidden;
                // Camcorder and Disk devices are browsed as plain files; any other device type is
                // handled in DVD mode.
                if ((camcorderDevice.DeviceType == _EDeviceType._EDeviceType_Camcorder) ||
                    (camcorderDevice.DeviceType == _EDeviceType._EDeviceType_Disk))
                {
                    _MediaItemImportViewModel.DeviceMode = DeviceMode.File;
                }
                else
                {
                    _MediaItemImportViewModel.DeviceMode = DeviceMode.DVD;
                }
                // The busy cursor is shown before EnumObjects starts, so it covers the
                // enumeration.
                _appService.BusyCursor.Show();
                EnumObjects(1);
            }
            else
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// About device selection changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection or an item that is not a MediaDevice gives null, which
            // SetCurrentDevice treats as "no device".
            SetCurrentDevice(_MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem as MediaDevice);
        }

        protected override void InitializeEachDeviceCategory()
        {
            // Only the device plugins of the camcorder category are initialized.
            GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory._EDeviceCategory_Camcorder);
        }

        protected override void GetDevices()
        {
            List<MediaDevice> deviceList = GGDeviceIOManager.GetInstance().DeviceList;
            foreach (MediaDevice dev in deviceList)
            {
                // DeviceCategory is a bit mask, so a device that carries the camcorder bit among
                // other categories is also added.
                if ((dev.DeviceCategory & (uint)_EDeviceCategory._EDeviceCategory_Camcorder) != 0)
                {
                    AddDevice(dev);
                }
            }
        }

        /// <summary>
        /// Called when a device is added; the device is handled on the UI thread.
        /// </summary>
        /// <param name="md"></param>
        protected override void DeviceAdded(MediaDevice md)
        {
            // WPF controls may only be touched on their dispatcher thread, so the device is queued
            // there at Send, the highest priority, and this call returns at once.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }

        private void DeviceAdded2(Object o)
        {
            MediaDevice md = o as MediaDevice;
            if (md != null && (md.DeviceCategory & (uint)_EDeviceCategory._EDeviceCategory_Camcorder) != 0)
            {
                AddDevice(md);
            }
            // When the list holds exactly one device, it is selected so its media load without a
            // user choice. This check also runs when the added device was not a camcorder.
            if (ImportDeviceDataModel.DeviceList.Count == 1 && _MediaItemImportView != null)
            {
                _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
            md = null;
        }

        /// <summary>
        /// Called when a device is removed; the device is handled on the UI thread.
        /// </summary>
        /// <param name="md"></param>
        protected override void DeviceRemoved(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }

        private void DeviceRemoved2(Object o)
        {
            MediaDevice md = o as MediaDevice;
            if (md == null)
            {
                return;
            }

            // Devices outside the camcorder category were never added, so their removal is
            // ignored.
            if ((md.DeviceCategory & (uint)_EDeviceCategory._EDeviceCategory_Camcorder) == 0)
                return;

            DeviceRemoveBehavior(md);

            md = null;
        }


        /// <summary>
        /// 专门给DVD/AVCHD使用, 应为DVD/AVCHD的操作逻辑基本一样, 所以放在一起处理
        /// </summary>
        protected override void ReLayoutView()
        {
            // The folder tree is hidden and stops watching shell changes, since items come from
            // the chosen device and not from a folder.
            base.ReLayoutView();

            _MediaItemImportView.ExploreTreeView.RemoveShellChange();
            _MediaItemImportView.ShowTreeView(false);

            _MediaItemImportView.ShowChooseDevicePanel(true, ResourceLoader.LoadString("IMPORTER_AVCHD_CAMCORDER"));

            _MediaItemImportView.NoFilesTB.Text = ResourceLoader.LoadString("IMPORTER_NOFILE");
            _MediaItemImportView.NoFilesTB.Width = 400;

            // An empty group property and a null converter turn off grouping in the media list.
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupProperty = "";
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupConverter = null;
        }

        protected override void ImportingPluginCustomize()
        {
            base.ImportingPluginCustomize();
            // Extra text shown to the user when an import from this plugin finishes.
            _ImportingPlugin.ExtraMessageForImportFinish = ResourceLoader.LoadString("IMPORTER_NOTIFY_AVCHD_IMAGE");
        }
    }
}
