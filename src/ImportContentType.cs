/*
 * Each member is a distinct bit, so members can be ORed into one mask that names several content
 * types.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum ImportContentType
    {
        File =          0x0001,
        DVD_DVDPLUSVR = 0x0002,
        DVD_VR =        0x0004,
        BD_AVCHD =      0x0008,
        TV =            0x0010,
        DV=             0x0020,
        Webcam =        0x0040,
        Audio =         0x0080,
    }
}
