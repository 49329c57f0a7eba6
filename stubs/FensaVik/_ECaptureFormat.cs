// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the video formats a capture
// device records. Every spelling that src/ uses is here; LAST_CAPTURE_FORMAT closes the list.
namespace UnifiedDeviceIOLib
{
    public enum _ECaptureFormat
    {
        _ECaptureFormat_MP4_VIDEO = 0,
        _ECaptureFormat_MPEG2Video,
        _ECaptureFormat_Mpeg2P11V1,
        _ECaptureFormat_DVAVIVideo,
        CAPTUREFORMAT_HDV,
        CAPTUREFORMAT_DVDT,
        LAST_CAPTURE_FORMAT,
    }
}
