// Stand-in for the host's ComVoiceOverLib COM interop library: the microphone level meter. There
// is no microphone here, so monitoring starts and stops and reports no level.
namespace ComVoiceOverLib
{
    /// <summary>The level of the right and left channel.</summary>
    public delegate void _IComVoiceOverApiEvents_callbackVolumeEventHandler(int nRDb, int nLDb);

    public class ComVoiceOverApiClass
    {
        public event _IComVoiceOverApiEvents_callbackVolumeEventHandler callbackVolume;

        public void fcStartMonitor(int interval)
        {
        }

        public void fcStopMonitor()
        {
        }
    }
}
