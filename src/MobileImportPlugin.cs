/*
 * Import plugin for the mobile device category, built on the device lifecycle overrides of
 * USBBaseDevicePlugin. At setup it initialises the device manager for the mobile category and
 * copies each MediaMobileDevice from the manager's list into the plugin's device list. Later
 * arrivals and removals are posted to the application dispatcher before they touch that list or
 * the view. ReLayoutView adapts the shared import view with no folder tree, a device chooser, a
 * mobile item template and no grouping.
 */
using Cyrofen.FensaVik.PluginCommon;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.MediaImporter;
using Cyrofen.FensaVik.Core;

using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "4B6E8446-1ED9-4bb5-AE08-28E90D7F4225")]
    public class MobileImportPlugin : USBBaseDevicePlugin
    {
        #region Constructors
        public MobileImportPlugin()
        {
            // The default import folder comes from EnvironmentHelper.GetMyPictures, and the title
            // and description are localized strings.
            _DefaultImportFolder = EnvironmentHelper.GetMyPictures();

            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_MOBILE");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_MOBILE");
            _thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromMobile.png",UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region override base class methods
        public void AddDevice(MediaMobileDevice mobileDevice)
        {
            ImportDeviceDataModel.DeviceList.Add(mobileDevice);
        }

        protected override void InitializeEachDeviceCategory()
        {
            GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory.E_CATEGORY_MOBILE);
        }

        protected override void GetDevices()
        {
            Trace.WriteLine("GetMobile Devices Begin", "[MediaImporter][Mobile]");
            // Other device types in the manager's list are ignored, so only MediaMobileDevice
            // instances reach the plugin's device list.
            foreach (MediaDevice device in GGDeviceIOManager.GetInstance().DeviceList)
            {
                if (device is MediaMobileDevice)
                {
                    AddDevice(device as MediaMobileDevice);
                }
            }
            Trace.WriteLine("GetMobile Devices End", "[MediaImporter][Mobile]");
        }

        protected override void DeviceAdded(MediaDevice md)
        {
            // BeginInvoke returns at once; Send priority runs the queued call ahead of other
            // pending dispatcher work, and DeviceList and the combo box are then changed on the
            // dispatcher thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }

        private void DeviceAdded2(object o)
        {
            MediaMobileDevice md = o as MediaMobileDevice;

            if (md != null)
            {
                AddDevice(md);
            }
            // When the list holds exactly one device after the add, the combo box selects it
            // automatically; this check runs even if the argument was not a mobile device.
            if (ImportDeviceDataModel.DeviceList.Count == 1)
            {
                _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }

            md = null;
            
        }

        protected override void DeviceRemoved(MediaDevice md)
        {
            // Uses the same dispatcher hand-off as DeviceAdded.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }

        private void DeviceRemoved2(object o)
        {
            MediaMobileDevice md = o as MediaMobileDevice;
            // Anything that is not a MediaMobileDevice is ignored; the removal work itself is done
            // by DeviceRemoveBehavior.
            if (md == null)
            {
                return;
            }
            DeviceRemoveBehavior(md);
            md = null;
        }

        protected override void ReLayoutView()
        {
            // The base layout runs first, and the lines below override parts of it for this
            // plugin.
            base.ReLayoutView();

            Trace.WriteLine("ReLayoutView Begin", "[MediaImporter][Mobile]");
            // The tree view is hidden below, and RemoveShellChange is called on it first.
            _MediaItemImportView.ExploreTreeView.RemoveShellChange();
            _MediaItemImportView.SelectItemPanel.MediaListBox.ItemTemplateSelector = _MediaItemImportView.Resources["ImportItemTemplateSelectorForMobile"] as DataTemplateSelector;

            _MediaItemImportView.ShowTreeView(false);
            _MediaItemImportView.ShowChooseDevicePanel(true, ResourceLoader.LoadString("IMPORTER_MOBILE"));

            _MediaItemImportView.NoFilesTB.Text = ResourceLoader.LoadString("IMPORTER_NOFILE");
            _MediaItemImportView.NoFilesTB.Width = 400;

            // Clearing the group template, property and converter shows the items as one ungrouped
            // list.
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLableTemplate = null;
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupProperty = "";
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupConverter = null;

            Trace.WriteLine("ReLayoutView End", "[MediaImporter][Mobile]");
        }
        #endregion
    }
}
