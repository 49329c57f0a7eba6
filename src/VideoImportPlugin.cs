/*
 * Video or still-image import plugin that lists matching devices, enumerates the chosen one and
 * can start the import by itself. InitializeCore reads AutoMode, HideBackBtn and ImportType from
 * the plugin properties. The import type then decides which device category is initialized, which
 * devices are listed, the enumeration filter and the default import folder. Choosing a device in
 * the combo box runs SetCurrentDevice, which resets the view and starts enumeration; when
 * enumeration or thumbnail loading completes, auto mode clicks the import button. Device arrival
 * and removal are marshalled onto the UI dispatcher, and exiting shuts the application down and
 * may start the launcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;
using Microsoft.Win32;
using Cyrofen.FensaVik.Core;
using UnifiedDeviceIOLib;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "85666FD7-D019-45d1-B563-E6A2DFF1619E")]
    public class VideoImportPlugin : FileBaseDevicePlugin
    {
        /// <summary>
        /// Set from the AutoMode property; each completion handler clears it after checking it, and
        /// uninstall clears it too.
        /// </summary>
        private bool _AutoImport = false;
        bool _HideBackBtn = false;
        private ImportType _ImportType = ImportType.OnlyVideo;
        #region constructor
        public VideoImportPlugin()
        {
        }
        #endregion

        public void AddDevice(MediaDevice camcorderDevice)
        {
            ImportDeviceDataModel.DeviceList.Add(camcorderDevice);
        }

        /// <summary>
        /// Order matters here: playback stops, the selection UI and import button are reset, and
        /// the previous enumeration is waited on before the item list is cleared and the new device
        /// is stored, so the list is cleared only once that enumeration has stopped.
        /// </summary>
        protected void SetCurrentDevice(MediaDevice videoDevice)
        {
            StopPlay();

            _MediaItemImportView.SelectItemPanel.SelectAllCheckBox.IsChecked = false;
            _MediaItemImportView.SelectItemPanel.EnableControl(false);

            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupProperty = "";
            _MediaItemImportView.SelectItemPanel.MediaListBox.GroupConverter = null;
            _MediaItemImportView.SelectItemPanel.MediaListBox.SetScrollOffset(0);

            _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = false;

            ImportDVDHelper.GetInstance().ClearTitleCheckBox();

            WaitStopEnumingObject();
            PluginClearMediaItemList(0);
            this.ImportDeviceDataModel.CurrentMediaDevice = videoDevice;
            if (videoDevice != null)
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Hidden;

                // Camcorders, DVR stations and still cameras are browsed as files; every other
                // device type, such as a DVD drive, uses DVD mode.
                if (videoDevice.DeviceType == _EDeviceType._EDeviceType_Camcorder || videoDevice.DeviceType == _EDeviceType._EDeviceType_DvrStation || videoDevice.DeviceType == _EDeviceType._EDeviceType_DSC)
                {
                    _MediaItemImportViewModel.DeviceMode = DeviceMode.File;
                }
                else
                {
                    _MediaItemImportViewModel.DeviceMode = DeviceMode.DVD;
                }

                _appService.BusyCursor.Show();
                // The filter follows the import type: Image when only images are imported, Video
                // otherwise.
                _EFileObjectEnumFilter enumFilter = _EFileObjectEnumFilter._EFileObjectEnumFilter_Video;
                if (_ImportType == ImportType.OnlyImage)
                    enumFilter = _EFileObjectEnumFilter._EFileObjectEnumFilter_Image;
                else if (_ImportType == ImportType.OnlyVideo)
                    enumFilter = _EFileObjectEnumFilter._EFileObjectEnumFilter_Video;
                EnumObjects(1, enumFilter);                
            }
            else
            {
                _MediaItemImportView.NoFilesTB.Visibility = Visibility.Visible;
            }
        }

        protected override bool InitializeCore()
        {
            // A property value must be exactly "true" (case-sensitive) to turn a flag on;
            // ImportType "Image" selects image import and any other value selects video. An
            // exception here is swallowed, which leaves the remaining defaults in place and lets
            // base initialization still run.
            try
            {
                GetAllMediaItemThumbnailCompletedEvent += new MediaItemImportPlugin.GetAllMediaItemThumbnailCompletedEventHandler(VideoImportPlugin_GetAllMediaItemThumbnailCompletedEvent);
                if (_properties.ContainsKey("AutoMode"))
                {
                    _AutoImport = _properties["AutoMode"].ToString() == "true";
                }
                if (_properties.ContainsKey("HideBackBtn"))
                {
                    _HideBackBtn = _properties["HideBackBtn"].ToString() == "true";
                }
                if (_properties.ContainsKey("ImportType"))
                {
                    _ImportType = _properties["ImportType"].ToString() == "Image" ? ImportType.OnlyImage : ImportType.OnlyVideo;
                }
            }
            catch 
            {
                
            }
            base.InitializeCore();
            // Computed after base initialization; ReLayoutView later copies it into the data model
            // as the import folder.
            if (_ImportType == ImportType.OnlyImage)
                _DefaultImportFolder = EnvironmentHelper.FJ_GetDefaultImportFolder(Cyrofen.FensaVik.Core.ImportType.Image);
            else if (_ImportType == ImportType.OnlyVideo)
                _DefaultImportFolder = EnvironmentHelper.FJ_GetDefaultImportFolder(Cyrofen.FensaVik.Core.ImportType.Video);
            return true;
        }

        /// <summary>
        /// Fires the import as a simulated button click only when auto mode is on and the button is
        /// enabled; the flag is cleared even when no click happens, so a later completion cannot
        /// trigger it.
        /// </summary>
        void VideoImportPlugin_GetAllMediaItemThumbnailCompletedEvent()
        {
            if (_MediaItemImportView != null && _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled)
            {
                if (_AutoImport)
                {
                    _MediaItemImportView.ImportControlPanel.ImportButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
            }
            _AutoImport = false;
        }

        /// <summary>
        /// Initializes device plugins only for the category that matches the import type.
        /// </summary>
        protected override void InitializeEachDeviceCategory()
        {
            if (_ImportType == ImportType.OnlyVideo)
            {
                GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory._EDeviceCategory_VideoOrImage);
            }
            else if (_ImportType == ImportType.OnlyImage)
            {
                GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory._EDeviceCategory_StillImage);
            }
        }

        /// <summary>
        /// Video import lists devices that have the VideoOrImage category bit and are camcorders or
        /// DVD drives; image import lists still cameras by device type alone, whatever their
        /// category bits.
        /// </summary>
        protected override void GetDevices()
        {
            foreach (MediaDevice md in GGDeviceIOManager.GetInstance().DeviceList)
            {
                if (_ImportType == ImportType.OnlyVideo)
                {
                    if ((md.DeviceCategory & (uint)_EDeviceCategory._EDeviceCategory_VideoOrImage) != 0 && ((md.DeviceType == _EDeviceType._EDeviceType_Camcorder) || md.DeviceType == _EDeviceType._EDeviceType_DVDDrive))
                    {
                        AddDevice(md);
                    }
                }
                else if (_ImportType == ImportType.OnlyImage && md.DeviceType == _EDeviceType._EDeviceType_DSC)
                {
                    AddDevice(md);
                }
            }
        }

        protected override void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCurrentDevice(_MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem as MediaDevice);
        }
        protected override void AbortCallback(IMediaPlugin externalPlugin)
        {            
            ExeCuteLauncher();
        }

        /// <summary>
        /// Allows exit before shutting down, and hooks Exit so the launcher decision is made as the
        /// application closes.
        /// </summary>
        private void ExeCuteLauncher()
        {
            _appService.HeaderController.AllowsExitApp = true;
            Application.Current.Exit += new ExitEventHandler(Current_Exit);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Unsubscribes first; removing a new delegate for the same target and method removes the
        /// earlier one. The launcher is started unless the Launcher app property reads "MCE".
        /// </summary>
        void Current_Exit(object sender, ExitEventArgs e)
        {
            Application.Current.Exit -= new ExitEventHandler(Current_Exit);
            object launcher = _appService.AppProperties["Launcher"];
            if (launcher == null || launcher.ToString() != "MCE")
            {
                EnvironmentHelper.FJ_ExecuteLauncher(false);
            }
        }

        protected override void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            ExeCuteLauncher();
        }

        #region Implement Abstract Method
        /// <summary>
        /// Reads the AutoplayDrive value from the current user's registry and drops one trailing
        /// backslash, so "E:\" becomes "E:"; an absent value gives an empty string.
        /// </summary>
        protected override string GetActiveDeviceName()
        {
            string keyName = @"HKEY_CURRENT_USER\Software\Cyrofen\CyrofenMy Photo\2\PhotoDownloader";
            object autoplayDrive = Registry.GetValue(keyName, "AutoplayDrive", null);
            if (autoplayDrive != null)
            {
                string drive = autoplayDrive.ToString();
                int len = drive.Length;
                if (len >0 && drive[len - 1] == '\\')
                    return drive.Substring(0, len - 1);
                else
                    return autoplayDrive.ToString();
            }
            return string.Empty;
        }
        protected override void InstallDeviceChangeSetting()
        {
            // The handler is attached before any selection is made, so setting SelectedItem or
            // SelectedIndex below runs SetCurrentDevice for that device.
            _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.ItemsSource = ImportDeviceDataModel.DeviceList;
            _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectionChanged += new SelectionChangedEventHandler(DeviceComboBox_SelectionChanged);

            if (ImportDeviceDataModel.DeviceList.Count > 0)
            {
                string activeName = GetActiveDeviceName();
                
                if (!string.IsNullOrEmpty(activeName))
                {
                    foreach (MediaDevice device in ImportDeviceDataModel.DeviceList)
                    {
                        // Case-insensitive substring match on the device name: for example, active
                        // name "E:" matches any name containing "e:". The first match wins.
                        if (device.DeviceName.IndexOf(activeName, StringComparison.InvariantCultureIgnoreCase) > -1)
                        {
                            _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedItem = device;
                            break;
                        }
                    }
                }
                // With no autoplay drive or no match, the first device is selected.
                if (_MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex == -1)
                    _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            }
        }
        protected override void DeviceAdded(MediaDevice md)
        {
            // Marshalled onto the application dispatcher at Send priority, so the list bound to
            // the combo box changes on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
        }
        private void DeviceAdded2(object o)
        {
            MediaDevice md = o as MediaDevice;
            // By operator grouping, this adds a non-null device that has the VideoOrImage bit and
            // is not a camcorder, or any MediaDSCDevice, regardless of import type.
            if (md != null && ((md.DeviceCategory & (uint)_EDeviceCategory._EDeviceCategory_VideoOrImage) != 0 && md.DeviceType != _EDeviceType._EDeviceType_Camcorder) || md is MediaDSCDevice)
            {
                AddDevice(md);
            }
            // When the list holds exactly one device, that device is selected, which starts
            // enumeration through the selection handler; this check runs even if nothing was
            // added.
            if (ImportDeviceDataModel.DeviceList.Count == 1 && _MediaItemImportView != null)
                _MediaItemImportView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
            md = null;
        }
        protected override void DeviceRemoved(MediaDevice md)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
        }
        private void DeviceRemoved2(object o)
        {
            MediaDevice md = o as MediaDevice;
            // Ignores null devices and devices that have neither the VideoOrImage bit nor the
            // MediaDSCDevice type.
            if (md == null || ((md.DeviceCategory & (uint)_EDeviceCategory._EDeviceCategory_VideoOrImage) == 0 && !(md is MediaDSCDevice)))
                return;

            DeviceRemoveBehavior(md);
            md = null;
        }
        #endregion

        protected override void ReLayoutView()
        {
            base.ReLayoutView();

            // The folder tree is hidden and its shell-change hook removed, leaving the device
            // chooser as the only source.
            _MediaItemImportView.ExploreTreeView.RemoveShellChange();
            _MediaItemImportView.ShowTreeView(false);
            if (_HideBackBtn)
            {
                _MediaItemImportView.ImportControlPanel.ExitButton.Visibility = Visibility.Hidden;
            }
            _MediaItemImportView.ShowChooseDevicePanel(true,ResourceLoaderFJ.LoadString("IMPORTER_VIDEO_DEVICE"));
            _MediaItemImportView.ImportControlPanel.ExitButton.Content = ResourceLoaderFJ.LoadString("IMPORTER_ACTION_RETURN");
            _MediaItemImportView.ImportControlPanel.SkipOldCheckBox.ToolTip = null;
            _MediaItemImportView.ImportControlPanel.SkipOld_icon.ToolTip = null;

            // Imports go to the default folder chosen for the import type in InitializeCore.
            ImportDeviceDataModel.SpecificImportFolder = _DefaultImportFolder;
        }

        protected override void UnInstallPluginMiscSetting()
        {
            base.UnInstallPluginMiscSetting();
            // Clears auto mode so that no completion handler clicks import after the plugin is
            // uninstalled.
            _AutoImport = false;
        }

        /// <summary>
        /// In DVD mode, auto import is triggered here when enumeration completes; in file mode this
        /// method does nothing.
        /// </summary>
        protected override void EnumCompletedAction()
        {
            if (_MediaItemImportViewModel.DeviceMode == DeviceMode.DVD)
            {
                if (_MediaItemImportView != null && _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled)
                {
                    if (_AutoImport)
                    {
                        // First time setting video/audio as playlist items will cause object not initialized error, 
                        // that's why we need to make sure the following function only works when auto mode is on
                        _MediaItemImportView.ImportControlPanel.ImportButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));                            
                    }
                }
                _AutoImport = false;
            }
        }

        protected override void SetEventView()
        {
            if (_appService != null)
                _appService.WorkspaceController.FilterMode = MediaFilterMode.Video;
        }

        protected override void ImportingPluginCustomize()
        {
            base.ImportingPluginCustomize();

            // Picks the importing view variant with or without the back button, following
            // HideBackBtn.
            if (_HideBackBtn)
            {
                _ImportingPlugin._importingViewType = OEMImportingViewType.OEM_VideoPluginWithoutBackBtn;
            }
            else
            {
                _ImportingPlugin._importingViewType = OEMImportingViewType.OEM_VideoPlugin;
            }
        }

        protected override void OnCloseCore()
        {
            base.OnCloseCore();

            // If the plugin with this GUID is loaded, it is given a Video filter and a folder (the
            // MediaOrganizer.OpenMediaEventByFolder app property, else the folder from
            // GetMyVideos), and ExecuteEZMO is set to true.
            IMediaPlugin p = _appService.LookupPluginByGuid(new Guid("431C1318-93E6-4e94-8CF2-E1062825BE73"));
            if (p != null)
            {
                p.Properties.Add(new KeyValuePair<string, object>("filter", "Video"));
                string folder = _appService.AppProperties["MediaOrganizer.OpenMediaEventByFolder"] != null ? (string)_appService.AppProperties["MediaOrganizer.OpenMediaEventByFolder"] : EnvironmentHelper.GetMyVideos();
                p.Properties.Add(new KeyValuePair<string, object>("folder", folder));
                _appService.AppProperties["MediaOrganizer.ExecuteEZMO"] = true;
            }
        }
    }
}
