/*
 * UnKnowm is zero and the default, and the other members are distinct bits.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum OEMImportingViewType
    {
        UnKnowm = 0,
        OEM_VideoPlugin = 0x0001,
        OEM_VideoPluginWithoutBackBtn = 0x0002,
        OEM_MediaItemPlugin = 0x0004,
    }
}
