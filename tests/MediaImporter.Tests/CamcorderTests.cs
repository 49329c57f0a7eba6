using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.MediaImporter;
using Cyrofen.FensaVik.PluginCommon;
using UnifiedDeviceIOLib;
using Xunit;

namespace MediaImporter.Tests
{
    /// <summary>
    /// The camcorder importer and direct-to-disc. The plug-in's constructor (its thumbnail, the main
    /// window handle), its view, data model and the disc setting page are WPF objects, so the rules run
    /// on a plug-in made without its constructor. The disc name check, the disc callbacks that set
    /// Direct2DiscHelper's flags and the import button that follows them go through the dispatcher
    /// and the view, and can't run here.
    /// </summary>
    public class CamcorderTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        [Fact]
        public void OnlyDetectedDevicesCarryingTheCamcorderBitAreListed()
        {
            var dataModel = (MediaItemImportDataModel)RuntimeHelpers.GetUninitializedObject(typeof(MediaItemImportDataModel));
            var devices = new MediaImportCollection<MediaDevice>();
            typeof(ImportDeviceDataModel).GetField("_DeviceList", Any).SetValue(dataModel, devices);
            var viewModel = new MediaItemImportViewModel();
            typeof(MediaItemImportViewModel).GetField("_MediaItemImportDataModel", Any).SetValue(viewModel, dataModel);
            var plugin = (CamcorderImportPlugin)RuntimeHelpers.GetUninitializedObject(typeof(CamcorderImportPlugin));
            typeof(MediaItemImportPlugin).GetField("_MediaItemImportViewModel", Any).SetValue(plugin, viewModel);

            var drive = new MediaFileDevice("Drive", "/", _EDeviceType._EDeviceType_Disk);
            var camcorder = new MediaDevice { DeviceCategory = (uint)(_EDeviceCategory._EDeviceCategory_Camcorder | _EDeviceCategory.eDEVCAT_FILE) };
            List<MediaDevice> detected = GGDeviceIOManager.GetInstance().DeviceList;
            detected.Add(drive);
            detected.Add(camcorder);
            try
            {
                typeof(CamcorderImportPlugin).GetMethod("GetDevices", Any).Invoke(plugin, null);
            }
            finally
            {
                detected.Remove(drive);
                detected.Remove(camcorder);
            }

            Assert.Equal(new MediaDevice[] { camcorder }, devices);
        }

        [Fact]
        public void DirectToDiscAndAutoSubtitlesStayOffWithoutTheLicence()
        {
            var appService = (HostAppService)RuntimeHelpers.GetUninitializedObject(typeof(HostAppService));
            typeof(HostAppService).GetProperty("PASMService").SetValue(appService, new HostPASMService());
            var plugin = (CamcorderImportPlugin)RuntimeHelpers.GetUninitializedObject(typeof(CamcorderImportPlugin));
            typeof(MediaPluginBase).GetField("_appService", Any).SetValue(plugin, appService);
            typeof(FileD2DPlugin).GetField("_EnableD2D", Any).SetValue(plugin, true);
            typeof(CamcorderImportPlugin).GetField("_IsAutoSubTitle", Any).SetValue(plugin, true);

            typeof(CamcorderImportPlugin).GetMethod("CheckIsEnableD2D", Any).Invoke(plugin, null);

            Assert.False((bool)typeof(FileD2DPlugin).GetField("_EnableD2D", Any).GetValue(plugin));
            Assert.False((bool)typeof(CamcorderImportPlugin).GetField("_IsAutoSubTitle", Any).GetValue(plugin));
        }
    }
}
