// Stand-in for the host's DeviceIOWrapper library: what kind of device a MediaDevice is, as the
// importers read it (the category is a set of UnifiedDeviceIOLib._EDeviceCategory bits).
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public partial class MediaDevice
    {
        public _EDeviceType DeviceType { get; set; }
        public uint DeviceCategory { get; set; }
    }
}
