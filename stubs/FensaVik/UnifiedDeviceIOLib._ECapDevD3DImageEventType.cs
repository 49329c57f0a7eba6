// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the events of a player or capture
// device drawing into a Direct3D surface, with every spelling that src/ calls.
namespace UnifiedDeviceIOLib
{
    public enum _ECapDevD3DImageEventType
    {
        eCAP_EVT_D3D_SURFACE_READY = 0,
        CDD_GET_D3DIMAGESURFACE = eCAP_EVT_D3D_SURFACE_READY,
    }
}
