/*
 * UnDefined is the first member, so it is the default value.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum ImportLocationType
    {
        UnDefined,
        Folder,
        Device
    }
}
