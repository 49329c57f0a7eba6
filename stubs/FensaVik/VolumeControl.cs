// Stand-in for the host's VolumeControl library: the sound mixer (speaker volume, microphone
// recording volume and mute). It keeps the values it is given in memory.
namespace Cyrofen.FensaVik.VolumeControl
{
    public static class CMixerControl
    {
        private const uint MaxVolume = 65535;
        private static uint _volume;
        private static uint _recVolume;

        public static int uvGetVolume()
        {
            return (int)_volume;
        }

        /// <summary>The volume with its range, in the order selected, maximum, minimum.</summary>
        public static void uvGetVolume(out uint selected, out uint maximum, out uint minimum)
        {
            selected = _volume;
            maximum = MaxVolume;
            minimum = 0;
        }

        public static void uvSetVolume(int volume)
        {
            _volume = (uint)System.Math.Max(0, System.Math.Min((int)MaxVolume, volume));
        }

        public static int uvGetMicVolume()
        {
            return (int)_recVolume;
        }

        public static void uvSetRecVolumeAll(uint volume)
        {
            _recVolume = System.Math.Min(MaxVolume, volume);
        }

        public static void uvSetMicMuteStatus(bool mute)
        {
        }
    }
}
