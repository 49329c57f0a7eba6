/*
 * None is the first member, so a default value means no error.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum ImportViewModelError
    {
        None,
        Disk_NotReady,
        Disk_SpaceNotEnough,
        EventName_Blank,
        EventName_InRecycled,
    }
}
