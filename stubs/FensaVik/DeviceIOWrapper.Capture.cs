// Stand-in for the host's DeviceIOWrapper library (kept in this lower assembly because the disc
// engine's D2DDataModel takes it): the frame size of a capture.
namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public struct CaptureResolution
    {
        public CaptureResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width;
        public int Height;
    }
}
