using System.Windows;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Explicit values are fixed; NONE means no disc-burn encoding, so values must not be
    /// renumbered.
    /// </summary>
    public enum BurnFormat
    {
        MPEG2 = 0,
        H_264 = 1,
        NONE = 2
    }
}
