// Stand-in for the host's DeviceIOWrapper library (kept in this lower assembly because the disc
// engine's D2DDataModel takes it): the picture ratio of a capture. Every spelling that src/ uses is
// here; the spellings of one ratio share one value.
namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public enum CaptureRatio
    {
        UNKNOWN = 0,
        AspectRatio_Unknown = UNKNOWN,
        CAP_RATIO_AUTO,
        CAPTURERATIO_4by3,
        CAP_RATIO_4_3 = CAPTURERATIO_4by3,
        Ratio_4X3 = CAPTURERATIO_4by3,
        _4TO3 = CAPTURERATIO_4by3,
        AspectRatio_4_3 = CAPTURERATIO_4by3,
        CAPTURERATIO_16by9,
        CAP_RATIO_16_9 = CAPTURERATIO_16by9,
        CAP_RATIO_16To9 = CAPTURERATIO_16by9,
        _16TO9 = CAPTURERATIO_16by9,
        AspectRatio_16_9 = CAPTURERATIO_16by9,
    }
}
