/*
 * ImageAndVideo is the first member, so it is the default value.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum ImportType
    {
        ImageAndVideo,
        OnlyImage,
        OnlyVideo
    }
}
