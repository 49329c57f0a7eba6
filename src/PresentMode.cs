/*
 * Numbering starts at 1, so the default value zero matches no member.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum PresentMode
    {
        Normal = 1,
        Display = 2
    }
}
