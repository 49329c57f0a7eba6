/*
 * Burn formats, where several names alias one value, so DVD equals MPEG2.
 */
using System.Windows;

namespace Cyrofen.FensaVik.MediaImporter
{
    public enum BurnFormat
    {
        MPEG2 = 0,
        H_264 = 1,
        NONE = 2,
        H264 = H_264,
        DVD = MPEG2,
        BurnFormat_AVCHD = H_264,
        BurnFormat_BDMV = H_264,
        VCD = 3
    }
}
