// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the media type of a file. Every
// spelling that src/ uses is here; two spellings of the same type share one value.
namespace UnifiedDeviceIOLib
{
    public enum _EFileMediaType
    {
        IMAGE = 0,
        kVideo,
        eFILE_MEDIA_TYPE_VIDEO = kVideo,
        kAudio,
    }
}
