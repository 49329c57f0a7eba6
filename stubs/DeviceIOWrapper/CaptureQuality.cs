// Stand-in for the host's DeviceIOWrapper library: the recording quality. Every spelling that src/
// uses is here; the spellings of one quality share one value. High, Medium and Low are the first
// three, in the order of the quality choices the capture settings list (best first).
namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public enum CaptureQuality
    {
        High = 0,
        CAPTUREQUALITY_HIGH = High,
        Medium,
        CAPTUREQUALITY_MEDIUM = Medium,
        Low,
        CAPTUREQUALITY_LOW = Low,
        E_CAPTURE_QUALITY_MPEG2READY,
        NativeStreams,
    }
}
