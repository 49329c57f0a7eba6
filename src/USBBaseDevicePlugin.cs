/*
 * Supplies device-based import plugins: a base that switches the current device, and a still
 * camera plugin built on it. A device change, whether from the combo box or from a refresh, goes
 * through SetCurrentDevice. SetCurrentDevice resets the selection UI, waits on enumeration, clears
 * the items, stores the device and starts enumerating. The DSC plugin fills its device list with
 * MediaDSCDevice entries, moves device arrival and removal onto the dispatcher, and lays out its
 * view without a tree.
 */
using System;
using System.Collections.Generic;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.Core;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Cyrofen.FensaVik.PluginCommon;
using System.Collections;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Resources;
using System.Windows.Media.Animation;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "A795BD95-D34A-4961-8AA0-A41C68DE69C4")]
    public class USBBaseDevicePlugin : FileBaseDevicePlugin
    {
        #region SetCurrentDevice
        /// <summary>
        /// A null device, including a combo box item that is not a MediaFileDevice, skips
        /// enumeration and shows the no-files text instead; this method only disables the selection
        /// controls and never re-enables them.
        /// </summary>
        protected void SetCurrentDevice(MediaFileDevice fileDevice)
        {
            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            _MediaItemImportView.SelectItemPanel.EnableControl(false); 
            _MediaItemImportView.SelectItemPanel.MediaListBox.SetScrollOffset(0.0);
            _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            // Waiting comes first, so the list is cleared and the device replaced only after the
            // previous enumeration has been waited on.
            WaitStopEnumingObject(); 
            PluginClearMediaItemList(0);
            ImportDeviceDataModel.CurrentMediaDevice = fileDevice;
            if (fileDevice != null)
            {
                _appService.BusyCursor.Show();
                EnumObjects(1);
            }
            else
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region DeviceComboBox_SelectionChanged
        protected override void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCurrentDevice(_MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem as MediaFileDevice);
        }
        #endregion

        #region RefreshBehavior
        /// <summary>
        /// Applies the current device again, which clears its items and enumerates them anew.
        /// </summary>
        protected override void RefreshBehavior()
        {
            SetCurrentDevice(ImportDeviceDataModel.CurrentMediaDevice as MediaFileDevice);
        }
        #endregion
    }

    [PluginInfo("Import", "EFAF0F8C-E314-4516-A2E1-9AB31FE88A3E")]
    public class DSCImportPlugin : USBBaseDevicePlugin
    {
        #region Plugin Constructor
        public DSCImportPlugin ()
        {
            _DefaultImportFolder = EnvironmentHelper.GetMyPictures();
            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_DSC");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_DSC");
            _thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromDSC.png", UriKind.RelativeOrAbsolute));
            // The jump-list name is overwritten only if the key already exists; no entry is added.
            if(((IDictionary<string, object>)this.Properties).ContainsKey("DisplayNameInJumpList"))
            {
    		((IDictionary<string, object>)this.Properties)["DisplayNameInJumpList"] = ResourceLoader.LoadString("IMPORTER_JUMPLISTDISPLAYNAME_DSC");
    	    }
        }
        #endregion

        #region AddDevice
        public void AddDevice(MediaDSCDevice dscDevice)
        {
            ImportDeviceDataModel.DeviceList.Add(dscDevice);
        }
        #endregion

        #region InitializeEachDeviceCategory
        protected override void InitializeEachDeviceCategory()
        {
            GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(UnifiedDeviceIOLib._EDeviceCategory.E_DEVICE_CATEGORY_DSC);
        }
        #endregion

        #region GetDevices
        /// <summary>
        /// Only the MediaDSCDevice entries of the manager's list are added.
        /// </summary>
        protected override void GetDevices()
        {
            foreach (MediaDevice md in GGDeviceIOManager.GetInstance().DeviceList)
            {
                if (md is MediaDSCDevice)
                {
                    AddDevice(md as MediaDSCDevice);
                }
            }
        }
        #endregion

        #region DeviceAdded
        /// <summary>
        /// Queued at Send, the highest dispatcher priority, so the device list changes on the
        /// dispatcher thread ahead of other queued work.
        /// </summary>
        protected override void DeviceAdded(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }

        private void DeviceAdded2(Object o)
        {
            MediaDSCDevice dscDevice = o as MediaDSCDevice;
            if (dscDevice != null)
            {
                AddDevice(dscDevice);
            }

            // When the list holds exactly one device and the view exists, it is selected
            // automatically; the check runs even when the argument was not a DSC device.
            if (this.ImportDeviceDataModel.DeviceList.Count == 1 && _MediaItemImportView != null)
            {
                _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
            dscDevice = null;
        }
        #endregion

        #region DeviceRemoved
        protected override void DeviceRemoved(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }
        private void DeviceRemoved2(Object o)
        {
            MediaDSCDevice dscDevice = o as MediaDSCDevice;
            if (dscDevice == null)
            {
                return;
            }

            DeviceRemoveBehavior(dscDevice);

            dscDevice = null;
        }
        #endregion

        #region ReLayoutView
        /// <summary>
        /// Applies the base layout first, then overrides it for cameras: shell change tracking
        /// removed, DSC item template, no grouping, tree view hidden and the device chooser shown.
        /// </summary>
        protected override void ReLayoutView()
        {
            base.ReLayoutView();
            _MediaItemImportView.ExploreTreeView.RemoveShellChange();
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupProperty = "";
            _MediaItemImportView.SelectItemPanel.MediaListBox.ItemTemplateSelector = _MediaItemImportView.Resources["ImportItemTemplateSelectorForDSC"] as DataTemplateSelector;
            _MediaItemImportView.ShowTreeView(false);
            _MediaItemImportView.ShowChooseDevicePanel(true, ResourceLoader.LoadString("IMPORTER_DSC"));
            _MediaItemImportView.NoFilesTB.Text = ResourceLoader.LoadString("IMPORTER_NOFILE");
            _MediaItemImportView.NoFilesTB.Width = 400;
        }
        #endregion
    }
}
