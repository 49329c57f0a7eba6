// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the kind of a device, with every
// spelling that src/ calls (the detector's RtDevDetectorLib._EDeviceType is another enum).
namespace UnifiedDeviceIOLib
{
    public enum _EDeviceType
    {
        eDEVICE_TYPE_STORAGE = 0,
        _EDeviceType_Disk = eDEVICE_TYPE_STORAGE,
        eDEVICE_TYPE_REMOVABLE_DISK = 1,
        eDEVICE_TYPE_CDROM = 2,
        eDEVICE_TYPE_VOLUME_DVD = 3,
        _EDeviceType_DVDDrive = eDEVICE_TYPE_VOLUME_DVD,
        UIC_PHOTO_DISC_DEVICE = 4,
        _EDeviceType_Camcorder = 5,
        _EDeviceType_DvrStation = 6,
        _EDeviceType_DSC = 7,
        DEVICE_TYPE_DVHDV = 8,
        ECapAnalog = 9,
        eDT_CapTVCard = ECapAnalog,
    }
}
