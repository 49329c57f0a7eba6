// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the device categories (bit flags)
// with every spelling that src/ calls.
using System;

namespace UnifiedDeviceIOLib
{
    [Flags]
    public enum _EDeviceCategory : uint
    {
        E_DEVICE_CATEGORY_ROOT = 0x1,
        E_DEVICE_CATEGORY_DSC = 0x2,
        _EDeviceCategory_StillImage = E_DEVICE_CATEGORY_DSC,
        _EDeviceCategory_Camcorder = 0x4,
        E_DEVICE_CATEGORY_CAPTURE = 0x8,
        eDEVICECATEGORY_IMPORT_CAPTURE_DEVICE = 0x10,
        ECapVideoCard = 0x20,
        CAT_AUDIODISC = 0x40,
        DISCDEVICECATEGORY = 0x80,
        E_CATEGORY_MOBILE = 0x100,
        SupportCategories_Scanner = 0x200,
        eDEVCAT_FILE = 0x400,
        _EDeviceCategory_VideoOrImage = _EDeviceCategory_Camcorder | E_DEVICE_CATEGORY_DSC | DISCDEVICECATEGORY,
    }
}
