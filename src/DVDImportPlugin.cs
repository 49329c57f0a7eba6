/*
 * Lists video-disc devices from the shared device manager and loads the contents of whichever one
 * is picked in the device combo box. Devices arrive through GetDevices at startup and through
 * DeviceAdded/DeviceRemoved notifications, which are queued on the UI dispatcher before the device
 * list is changed. Picking a device resets the selection panel, clears the item list and starts
 * enumeration, while a null pick shows the no-files message instead. During an import,
 * OnExecuteCore turns off app exit and abort, and OnCleanup turns both back on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.Create.AuthoringCore;
using Microsoft.Win32.SafeHandles;
using Cyrofen.FensaVik.PluginCommon;
using UnifiedDeviceIOLib;
namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "7E9138A3-A2B2-47b7-AE4C-05AD9EE7B4F7")]
    public class DVDImportPlugin : FileBaseDevicePlugin
    {
        public DVDImportPlugin()
        {
            // Import target defaults to the folder that EnvironmentHelper.GetMyVideos returns;
            // title and description come from string resources and the thumbnail from a pack URI
            // in the MediaImporter assembly.
            _DefaultImportFolder = EnvironmentHelper.GetMyVideos();
            _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_DVDDISC");
            _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_VIDEODISC");
            _thumbnail = new BitmapImage(new Uri("/MediaImporter;component/Resources/Images/ImportFromDVD.png", UriKind.RelativeOrAbsolute));
        }

        public void AddDevice(MediaVideoDiscDevice dvdDevice)
        {
            // DeviceList is the combo box ItemsSource set in InstallDeviceChangeSetting, so the
            // device shows up in the combo; there is no duplicate check, so adding the same device
            // twice lists it twice.
            this.ImportDeviceDataModel.DeviceList.Add(dvdDevice);
        }

        protected void SetCurrentDevice(MediaVideoDiscDevice discDevice)
        {
            // WaitStopEnumingObject runs before PluginClearMediaItemList and before
            // CurrentMediaDevice is replaced, so the list is cleared and the device switched only
            // after the previous enumeration has been waited on.
            StopPlay();
            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            _MediaItemImportView.SelectItemPanel.EnableControl(false);
            _MediaItemImportView.SelectItemPanel.MediaListBox.SetScrollOffset(0);
            _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = false;
            ImportDVDHelper.GetInstance().ClearTitleCheckBox();
            WaitStopEnumingObject();
            PluginClearMediaItemList(0);
            this.ImportDeviceDataModel.CurrentMediaDevice = discDevice;
            if (discDevice != null)
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Collapsed;
                // The busy cursor is shown here before EnumObjects(1) starts, and this method does
                // not hide it again.
                _appService.BusyCursor.Show();
                EnumObjects(1);
            }
            else
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
            }
        }
        protected override void DeviceComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A selected item that is not a MediaVideoDiscDevice, or no selection at all, becomes
            // null and takes the no-files branch of SetCurrentDevice.
            SetCurrentDevice(_MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem as MediaVideoDiscDevice);
        }
        protected override void InitializeEachDeviceCategory()
        {
            // Only the disc device category is initialised for this plugin.
            GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory.DISCDEVICECATEGORY);
        }
        protected override bool InitializeCore()
        {
            base.InitializeCore();
            // Base initialisation runs first, then the view model is switched to DVD mode.
            _MediaItemImportViewModel.DeviceMode = DeviceMode.DVD;
            return true;
        }
        protected override void GetDevices()
        {
            foreach (MediaDevice md in GGDeviceIOManager.GetInstance().DeviceList)
            {
                MediaVideoDiscDevice dvdDevice = md as MediaVideoDiscDevice;
                // Photo-disc devices are filtered out here and again in DeviceAdded2, so only
                // video discs reach the list.
                if (dvdDevice != null
                    && dvdDevice.DeviceType != _EDeviceType.UIC_PHOTO_DISC_DEVICE)
                {
                    AddDevice(dvdDevice);
                }
            }
        }
        protected override void DeviceAdded(MediaDevice md)
        {
            // BeginInvoke queues DeviceAdded2 on the application dispatcher at Send priority and
            // returns at once, so the bound device list is changed on the UI thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }

        void DeviceAdded2(object o)
        {
            MediaVideoDiscDevice dvdDevice = o as MediaVideoDiscDevice;
            if (dvdDevice != null
                && dvdDevice.DeviceType != _EDeviceType.UIC_PHOTO_DISC_DEVICE)
            {
                AddDevice(dvdDevice);
            }
            
            // The first device to arrive is selected automatically. For example, when the first
            // video disc is inserted, Count becomes 1 and index 0 is selected, which raises
            // SelectionChanged and so SetCurrentDevice.
            if (1 == this.ImportDeviceDataModel.DeviceList.Count)
            {
                _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
            dvdDevice = null;
        }

        protected override void DeviceRemoved(MediaDevice md)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }
        void DeviceRemoved2(object o)
        {
            MediaVideoDiscDevice dvdDevice = o as MediaVideoDiscDevice;
            // Devices that are not video discs are ignored; removal itself is left to
            // DeviceRemoveBehavior.
            if (dvdDevice == null)
            {
                return;
            }

            DeviceRemoveBehavior(dvdDevice);
            dvdDevice = null;
        }
        protected override void ReLayoutView()
        {
            base.ReLayoutView();
            // The shell-change listener is removed and the tree column hidden because discs are
            // picked from the device combo box rather than from a folder tree.
            _MediaItemImportView.ExploreTreeView.RemoveShellChange();
            _MediaItemImportView.ShowTreeView(false);
            _MediaItemImportView.ShowChooseDevicePanel(true,ResourceLoader.LoadString("IMPORTER_VIDEO_DISC"));
            _MediaItemImportView.NoFilesTB.Text = ResourceLoader.LoadString("IMPORTER_NOFILE");
            _MediaItemImportView.NoFilesTB.Width = 400;
            ShowDVDUI(true);
            // The skip-old option is hidden for disc import.
            _MediaItemImportView.ImportControlPanel.SkipOldStackPanel.Visibility = Visibility.Collapsed;
        }
        protected override void OnExecuteCore()
        {
            // Exit and abort are turned off before the base import runs, and OnCleanup turns them
            // back on.
            _appService.HeaderController.AllowsExitApp = false;
            CanAbort = false;
            base.OnExecuteCore();
        }
        protected override void OnCleanup()
        {
            // Reverses the flags set in OnExecuteCore before the base cleanup runs.
            _appService.HeaderController.AllowsExitApp = true;
            CanAbort = true;
            base.OnCleanup();
        }
    }
}
