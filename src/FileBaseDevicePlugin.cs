/*
 * Binds the view's device combo box to the data model's device list and subscribes an overridable,
 * empty selection handler that subclasses such as the DVD plugin replace. On install it preselects
 * the device whose DeviceName matches GetActiveDeviceName, or the first entry if none matches.
 * Uninstall unbinds the list and unsubscribes; each install needs a matching uninstall, because a
 * second += attaches the handler twice.
 */
using System.Windows;
using System.Windows.Controls;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using UnifiedDeviceIOLib;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using Cyrofen.FensaVik.SharedUI;
namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "E3F24D33-FD53-48cd-BB31-8950BBEFCAA8")]
    public class FileBaseDevicePlugin : MediaItemImportPlugin
    {
        /// <summary>
        /// Does nothing here; subclasses override it to react to the chosen device.
        /// </summary>
        protected virtual void DeviceComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
        protected override void InstallDeviceChangeSetting()
        {
            // The handler is attached before the preselection below, so setting SelectedItem or
            // SelectedIndex calls it for the chosen device.
            _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.ItemsSource = this.ImportDeviceDataModel.DeviceList;
            _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectionChanged += DeviceComboBox_SelectionChanged;

            if (this.ImportDeviceDataModel.DeviceList.Count > 0)
            {
                string strActiveDevice = GetActiveDeviceName();
                foreach (MediaDevice device in this.ImportDeviceDataModel.DeviceList)
                {
                    if (device.DeviceName == strActiveDevice)
                    {
                        _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem = device;
                        break;
                    }
                }
                // Fallback when no name matched. For example, with list [A, B] and an active name
                // C, the index is still -1, so A is selected.
                if (_MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex == -1)
                {
                    _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
                }
            }
        }
        protected override void UnInstallDeviceChangeSetting()
        {
            _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.ItemsSource = null;
            _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectionChanged -= DeviceComboBox_SelectionChanged;
        }
    }
}
