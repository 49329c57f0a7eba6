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
    /// The DV tape importer. Its plug-in, panels and data model are WPF objects (the plug-in makes its
    /// thumbnail, the data model a ListCollectionView), so the rules run on a plug-in and models made
    /// without their constructors. The data model's scan speed and position lists are built in its
    /// constructor and can't be checked here; neither can the scene scan, the transport, the capture
    /// options or the full-tape dialog, which all work on the view.
    /// </summary>
    public class DVTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        private static DVImportPlugin PluginOver(DVImportDataModel dataModel, bool isHDV, bool is16_9Tape)
        {
            var viewModel = (DVImportViewModel)RuntimeHelpers.GetUninitializedObject(typeof(DVImportViewModel));
            typeof(DVImportViewModel).GetField("_DVImportDataModel", Any).SetValue(viewModel, dataModel);
            viewModel.IsHDV = isHDV;
            viewModel.Is16_9DVTape = is16_9Tape;
            var plugin = (DVImportPlugin)RuntimeHelpers.GetUninitializedObject(typeof(DVImportPlugin));
            typeof(DVImportPlugin).GetField("_DVImportViewModel", Any).SetValue(plugin, viewModel);
            return plugin;
        }

        private static DVImportDataModel NewDataModel()
        {
            return (DVImportDataModel)RuntimeHelpers.GetUninitializedObject(typeof(DVImportDataModel));
        }

        [Fact]
        public void DeckTimeCodeIsReadFromTheUpperThreeBytes()
        {
            DVImportPlugin plugin = PluginOver(NewDataModel(), false, false);
            object[] args = { 0x0A3B2C7Fu, null, null, null };
            typeof(DVImportPlugin).GetMethod("GetTimeCode", Any).Invoke(plugin, args);

            Assert.Equal(new object[] { 10u, 59u, 44u }, new[] { args[1], args[2], args[3] });
        }

        [Fact]
        public void DiscProfileFollowsTheDeckAndTheTapeRatioInTheDiscsSpelling()
        {
            DVImportDataModel dataModel = NewDataModel();
            DVImportPlugin hdv = PluginOver(dataModel, true, false);
            Assert.Equal(CaptureRatio.CAPTURERATIO_16by9, hdv.GetCaptureDeviceRatio());
            Assert.Equal(new CaptureResolution(1440, 1080), hdv.GetCaptureDeviceResolution());
            Assert.Equal(25000u, hdv.GetCaptureDeviceBitRate());

            // Neither ratio chosen: the tape's own flag decides.
            dataModel.CurrentCaptureRatio = CaptureRatio.CAP_RATIO_AUTO;
            Assert.Equal(CaptureRatio.CAPTURERATIO_16by9, PluginOver(dataModel, false, true).GetCaptureDeviceRatio());
            Assert.Equal(CaptureRatio.CAPTURERATIO_4by3, PluginOver(dataModel, false, false).GetCaptureDeviceRatio());

            // The ratio chosen in the settings wins over the tape's.
            dataModel.CurrentCaptureRatio = CaptureRatio.CAP_RATIO_4_3;
            DVImportPlugin dv = PluginOver(dataModel, false, true);
            Assert.Equal(CaptureRatio.CAPTURERATIO_4by3, dv.GetCaptureDeviceRatio());

            Assert.Equal(25000u, dv.GetCaptureDeviceBitRate(CaptureQuality.E_CAPTURE_QUALITY_MPEG2READY));
            Assert.Equal(8000u, dv.GetCaptureDeviceBitRate(CaptureQuality.CAPTUREQUALITY_HIGH));
        }

        [Theory]
        [InlineData(_ECaptureFormat.CAPTUREFORMAT_HDV, 1, "_DVAVISize")]
        [InlineData(_ECaptureFormat.CAPTUREFORMAT_DVDT, 0, "_BestSize")]
        [InlineData(_ECaptureFormat.CAPTUREFORMAT_DVDT, 1, "_BetterSize")]
        [InlineData(_ECaptureFormat.CAPTUREFORMAT_DVDT, 2, "_GoodSize")]
        [InlineData(_ECaptureFormat._ECaptureFormat_DVAVIVideo, 2, "_BestSize")]
        public void ImportSizeIsTheChosenScenesDurationAtTheRateOfFormatAndQuality(_ECaptureFormat format, int quality, string rate)
        {
            DVImportDataModel dataModel = NewDataModel();
            dataModel.CaptureVideoFormat = format;
            dataModel.CurrentQuality = quality;
            DVImportPlugin plugin = PluginOver(dataModel, false, false);
            // The rates are the base's field values, which a plug-in made without its constructor lacks.
            uint n = 1;
            foreach (string name in new[] { "_BestSize", "_BetterSize", "_GoodSize", "_DVAVISize" })
            {
                typeof(CaptureImportPlugin).GetField(name, Any).SetValue(plugin, n++);
            }
            typeof(DVImportPlugin).GetField("_TotalDuration", Any).SetValue(plugin, 600u);

            typeof(DVImportPlugin).GetMethod("CalculateImportSize", Any).Invoke(plugin, null);

            Assert.Equal(600L * (uint)typeof(CaptureImportPlugin).GetField(rate, Any).GetValue(plugin), dataModel.ImportTotalSize);
        }

        [Fact]
        public void DiscCaptureStaysOffWithoutTheLicence()
        {
            DVImportPlugin plugin = PluginOver(NewDataModel(), false, false);
            typeof(MediaPluginBase).GetField("_appService", Any).SetValue(plugin, new HostAppService());
            FieldInfo enabled = typeof(CaptureD2DPlugin).GetField("_EnableD2D", Any);
            enabled.SetValue(plugin, true);

            typeof(CaptureD2DPlugin).GetMethod("CheckIsEnableD2D", Any).Invoke(plugin, null);

            Assert.False((bool)enabled.GetValue(plugin));
        }
    }
}
