/*
 * Checks three plug-in rules: how the import detector keeps a bit mask of device categories as
 * importers register and unregister, how the proxy plug-in compares drive hints, and how the
 * helper plug-in sets up the mass-storage importer from its properties. Importers are built
 * without running their constructors, and private members are reached by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrofen.FensaVik.MediaImporter;
using Cyrofen.FensaVik.PluginCommon;
using RtDevDetectorLib;
using Xunit;

namespace MediaImporter.Tests
{
    public class EntryTests
    {
        // The importers' constructors load their thumbnails (a WPF object), so they are made without
        // running a constructor; the rules below only look at their type and fields.
        static T Importer<T>() { return (T)RuntimeHelpers.GetUninitializedObject(typeof(T)); }

        [Theory]
        [InlineData(typeof(TVImportPlugin), _EDeviceCategory.E_DEVICE_CATEGORY_TV)]
        [InlineData(typeof(DSCImportPlugin), _EDeviceCategory.DigitalCamera)]
        [InlineData(typeof(DVImportPlugin), _EDeviceCategory.DVCamcorder)]
        [InlineData(typeof(CamcorderImportPlugin), _EDeviceCategory.AVCHDCamcorder)]
        [InlineData(typeof(MediaItemImportPlugin), _EDeviceCategory.USBMassStorageDevice)]
        [InlineData(typeof(DVDImportPlugin), _EDeviceCategory.E_DEVICE_CATEGORY_DVD_DRIVE)]
        [InlineData(typeof(WebcamImportPlugin), _EDeviceCategory.E_DEVICE_CATEGORY_CAPTURE)]
        [InlineData(typeof(ImportHelperPlugin), _EDeviceCategory.E_DEVICE_CATEGORY_UNKONWN)]
        public void RegisterSetsTheBitOfTheImportersCategory(Type importer, _EDeviceCategory category)
        {
            // A fresh detector starts with no bits set, so after one registration the set holds
            // exactly the bits that this one importer adds.
            var detector = new ImportPluginDetectorDelegate();
            detector.Register((IMediaPlugin)RuntimeHelpers.GetUninitializedObject(importer));
            // The set equals the category's own value, so registering an importer adds its
            // category and nothing else.
            Assert.Equal((int)category, detector._CategorySet);
        }

        [Fact]
        public void UnRegisteringTheLastPluginOfACategoryClearsItsBit()
        {
            var detector = new ImportPluginDetectorDelegate();
            var camera1 = Importer<DSCImportPlugin>();
            var camera2 = Importer<DSCImportPlugin>();
            var tv = Importer<TVImportPlugin>();
            // Two importers share the camera category here, so the detector has to keep the bit
            // until the last of them is gone.
            detector.RegisterByList(new IMediaPlugin[] { camera1, camera2, tv });
            int cameraBit = (int)_EDeviceCategory.DigitalCamera, tvBit = (int)_EDeviceCategory.E_DEVICE_CATEGORY_TV;
            Assert.Equal(cameraBit | tvBit, detector._CategorySet);

            detector.UnRegister(camera1);
            // One camera importer is still registered, so both bits remain.
            Assert.Equal(cameraBit | tvBit, detector._CategorySet);
            detector.UnRegister(camera2);
            // With the second camera removed, only the TV bit is left.
            Assert.Equal(tvBit, detector._CategorySet);
        }

        static bool ProxyRule(string name, params string[] hints)
        {
            // Finds a private instance method by name; each hint becomes one argument of the call,
            // made on a proxy built with its constructor.
            MethodInfo rule = typeof(ImportProxyPlugin).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)rule.Invoke(new ImportProxyPlugin(), hints);
        }

        [Fact]
        public void DriveHintsMatchIgnoringCaseOrByTheRootOfExistingFolders()
        {
            // The same path in a different case matches, while a different drive letter does not.
            Assert.True(ProxyRule("CompareDriveHint", @"E:\DCIM", @"e:\dcim"));
            Assert.False(ProxyRule("CompareDriveHint", @"E:\DCIM", @"F:\DCIM"));
            // These are two different folders that both exist; the test expects them to match by
            // their root, which needs both to lie on one drive.
            Assert.True(ProxyRule("CompareDriveHint", Path.GetTempPath(), AppContext.BaseDirectory));
        }

        // The host's "Import" list, as HeaderController.GetAppPluginsByCategory would give it.
        class ListedHelper : ImportHelperPlugin
        {
            /// <summary>
            /// Fills the list directly, standing in for the host's list that Initialize searches.
            /// </summary>
            public ListedHelper(params IMediaPlugin[] importers) { _importPluginList = importers; }
        }

        [Theory]
        [InlineData("True", true)]
        [InlineData("yes", false)]
        public void HelperCustomizedForFJSetsUpTheMassStorageImporter(string customized, bool setUp)
        {
            var massStorage = Importer<MediaItemImportPlugin>();
            // The camcorder importer comes first, so the helper must pick the mass-storage
            // importer out of a mixed list.
            var helper = new ListedHelper(Importer<CamcorderImportPlugin>(), massStorage);
            helper.Properties["CustomizedForFJ"] = customized;
            helper.Properties["DeviceHint"] = @"F:\";

            // Initialize returns true in both cases; only the importer's setup depends on the
            // property.
            Assert.True(helper.Initialize(null));
            Assert.Equal(setUp, massStorage.AutoImportMode);
            // With the hint "F:\" the default folder becomes "F:\DCIM"; with "yes" nothing is set
            // and the folder stays null.
            Assert.Equal(setUp ? @"F:\DCIM" : null, massStorage._defaultImportFolderPath);
        }
    }
}
