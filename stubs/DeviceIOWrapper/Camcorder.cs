// Stand-in for the host's DeviceIOWrapper library: the camcorder (AVCHD/HDD) and its clips. The
// camcorder is a plain stand-in: none is listed unless one is given to the manager (AddDevice).
// An AVCHD clip is listed as a video-disc title, with its length in seconds.
namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public class MediaCamcorderDevice : MediaDevice
    {
    }

    public class ImportAVCHDItem : ImportDVDItem
    {
        public uint Duration { get; set; }
    }
}
