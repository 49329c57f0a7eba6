// Stand-in for the host's Create.Authoring library: the capture members of the direct-to-disc data
// model. The disc engine is not here (no burner): it records nothing.
using Cyrofen.FensaVik.DeviceIOWrapper;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.Create.Authoring
{
    public partial class D2DDataModel
    {
        public void SetActiveDevice(IDeviceIOCaptureDevice device)
        {
        }

        public void CaptureVideo(_ECapDevTimeBase timeBase, string folder, _ECaptureFormat format, uint seconds, int quality, CaptureRatio ratio, bool useAC3)
        {
        }

        public void StopD2DCaptureVideo()
        {
        }
    }
}
