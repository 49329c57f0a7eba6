// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the capture device's interface,
// status and still-picture types, with only the members that src/ calls.
namespace UnifiedDeviceIOLib
{
    /// <summary>A device that records video and stills.</summary>
    public interface IDeviceIOCaptureDevice : IDeviceIODevice
    {
    }

    /// <summary>The progress of a recording.</summary>
    public struct _CAP_DEV_CAPTURING_STATUS_
    {
        public uint dwCurrentTimeElapsedMS;
    }

    public enum _ECapDevCaptureStatus
    {
        TDD_CAPTURE_FINISH = 0,
        TDD_CAPTURE_ABORT,
        TDD_CAPTURE_FAT32_4G_ABORT,
    }

    public enum _EStillImageCaptureFormat
    {
        _EStillImageCaptureFormat_JPEG = 0,
    }

    public enum _EStillImageCaptureStatus
    {
        ST_CAPTURED_COMPLETE = 0,
    }
}
