// Stand-in for the host's DeviceIOWrapper library: a camcorder's (AVCHD/HDD) clips. No camcorder is
// listed: the device list starts empty. An AVCHD clip is listed as a video-disc title, with its
// length in seconds.
namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public class ImportAVCHDItem : ImportDVDItem
    {
        public uint Duration { get; set; }
    }
}
