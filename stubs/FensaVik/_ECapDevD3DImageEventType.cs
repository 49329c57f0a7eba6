// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the events of a device's live
// picture. Every spelling that src/ uses is here.
namespace UnifiedDeviceIOLib
{
    public enum _ECapDevD3DImageEventType
    {
        CDD_GET_D3DIMAGESURFACE = 0,
        eCAP_EVT_D3D_SURFACE_READY,
    }
}
