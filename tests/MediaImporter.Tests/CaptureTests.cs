/*
 * Checks two capture rules on objects made without their constructors: how GetVidoFormatClass
 * turns a capture format and a flag into a named format entry, or null, and how
 * GetCaptureDeviceBitRate picks a bit rate from a quality.
 */
using System.Runtime.CompilerServices;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.MediaImporter;
using UnifiedDeviceIOLib;
using Xunit;

namespace MediaImporter.Tests
{
    public class CaptureTests
    {
        [Fact]
        public void VideoFormatListOffersMpeg2OnlyForDvbtAndDropsUnlistedFormats()
        {
            // The data model's constructor builds a WPF collection view, which cannot run here;
            // the format mapping itself uses none of it.
            var model = (CaptureDeviceDataModel)RuntimeHelpers.GetUninitializedObject(typeof(CaptureDeviceDataModel));

            // With the flag false, the MPEG2Video format has no entry (the test name ties the flag
            // to DVB-T). With the flag true, the same format gives an entry named "MPEG".
            Assert.Null(model.GetVidoFormatClass(_ECaptureFormat._ECaptureFormat_MPEG2Video, false));
            CaptureFormatClass mpeg = model.GetVidoFormatClass(_ECaptureFormat._ECaptureFormat_MPEG2Video, true);
            Assert.Equal(_ECaptureFormat._ECaptureFormat_MPEG2Video, mpeg.Format);
            Assert.Equal("MPEG", mpeg.Name);

            // Mpeg2P11V1 gives "MPEG-2" and DVAVIVideo gives "DV-AVI" with the flag false, so the
            // flag only gates the MPEG2Video entry.
            CaptureFormatClass mpeg2 = model.GetVidoFormatClass(_ECaptureFormat._ECaptureFormat_Mpeg2P11V1, false);
            Assert.Equal(_ECaptureFormat._ECaptureFormat_Mpeg2P11V1, mpeg2.Format);
            Assert.Equal("MPEG-2", mpeg2.Name);
            Assert.Equal("DV-AVI", model.GetVidoFormatClass(_ECaptureFormat._ECaptureFormat_DVAVIVideo, false).Name);

            // LAST_CAPTURE_FORMAT closes the enum and gives null even with the flag true.
            Assert.Null(model.GetVidoFormatClass(_ECaptureFormat.LAST_CAPTURE_FORMAT, true));
        }

        [Fact]
        public void BitRateFollowsTheQualityAndIsZeroForAnyOther()
        {
            // The plug-in's constructor needs the WPF runtime; the bit-rate rule does not.
            var plugin = (CaptureImportPlugin)RuntimeHelpers.GetUninitializedObject(typeof(CaptureImportPlugin));

            // High, Medium and Low give 8000, 6000 and 4000. NativeStreams, which has no rate of
            // its own, falls through to 0.
            Assert.Equal(8000u, plugin.GetCaptureDeviceBitRate(CaptureQuality.High));
            Assert.Equal(6000u, plugin.GetCaptureDeviceBitRate(CaptureQuality.Medium));
            Assert.Equal(4000u, plugin.GetCaptureDeviceBitRate(CaptureQuality.Low));
            Assert.Equal(0u, plugin.GetCaptureDeviceBitRate(CaptureQuality.NativeStreams));
        }
    }
}
