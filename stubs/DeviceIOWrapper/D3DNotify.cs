// Stand-in for the host's DeviceIOWrapper library: the device manager's notice that a player or
// capture device has a Direct3D surface (or frame) to show. Nothing here draws, so it is not raised.
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void D3DNotifyEventHandler(_ECapDevD3DImageEventType nCode, object varValue1, object varValue2);

    public partial class GGDeviceIOManager
    {
        public event D3DNotifyEventHandler D3DNotify;
    }
}
