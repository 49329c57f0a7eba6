/*
 * TRACKTITLE is the first member, so it is the default rule.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum NamingRule
    {
        TRACKTITLE,
        NUMBER_TRACKTITLE,
        ARTIST_NUMBER_TRACKTITLE,
        ALBUM_NUMBER_TRACKTITLE,
    }
}
