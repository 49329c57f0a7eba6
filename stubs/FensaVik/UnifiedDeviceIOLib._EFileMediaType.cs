// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the media type of a file, with
// every spelling that src/ calls.
namespace UnifiedDeviceIOLib
{
    public enum _EFileMediaType
    {
        kUnknown = 0,
        kImage = 1,
        IMAGE = kImage,
        kVideo = 2,
        eFILE_MEDIA_TYPE_VIDEO = kVideo,
        kAudio = 3,
    }
}
