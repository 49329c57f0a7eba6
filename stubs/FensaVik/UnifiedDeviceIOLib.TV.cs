// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the TV tuner's connector, signal,
// audio-mode and TV-system types, with every spelling that src/ calls. Where two spellings mean the
// same thing (the tuner connector, cable, antenna) one is an alias of the other.
namespace UnifiedDeviceIOLib
{
    /// <summary>The physical input of a capture card.</summary>
    public enum _ECapDevPhysicalConnectorType
    {
        ECapDevPCTvTuner = 1,
        ECDPCT_Tuner = ECapDevPCTvTuner,
        ECapDevPCVideoTuner = 2,
        ECapDevPCSvideo = 3,
        ECapDevPCRcaAnalog = 4,
    }

    /// <summary>The signal an analog tuner receives.</summary>
    public enum _ECapDevTVInputSignalType
    {
        ECDES_CABLE = 1,
        eCDitst_Cable = ECDES_CABLE,
        ECDES_ANTENNA = 2,
        eCDitst_Antenna = ECDES_ANTENNA,
    }

    /// <summary>An audio mode (language) of an analog channel; src/ names none.</summary>
    public enum _ECapDevTVAnalogAudioMode
    {
    }

    /// <summary>The TV system of a region.</summary>
    public enum _ECapDevTVSystem
    {
        ECDTSS_PAL = 1,
    }
}
