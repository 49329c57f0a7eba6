// Stand-in for the host's UnifiedDeviceIOLib COM interop library: a capture device's time base.
// Every spelling that src/ uses is here; NTSC is the 60 fps base and PAL the 50 fps one.
namespace UnifiedDeviceIOLib
{
    public enum _ECapDevTimeBase
    {
        _ECapDevTimeBase_input_clock = 0,
        CDD_TVSystemBaseNTSC,
        ECDTB_60fps = CDD_TVSystemBaseNTSC,
        CDD_TVSystemBasePAL,
        ECDTB_50fps = CDD_TVSystemBasePAL,
    }
}
