// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the CD ripper device of an audio
// disc drive, with only the members that src/ calls. It is a plain stand-in: it offers no codec,
// finds no CD-Text and no FreeDB entry for the disc, and has no track to play.
using System;

namespace UnifiedDeviceIOLib
{
    /// <summary>How an album lookup (CD-Text or FreeDB) ended.</summary>
    public enum _EAlbumStatus
    {
        STATUS_NOTIFY_IDONLY_DONE,
        STATUS_NOTIFY_NOTEXIST,
        STATUS_NOTIFY_FREEDB_DONE,
        STATUS_NOTIFY_FREEDB_FAIL,
        STATUS_NOTIFY_CANCEL,
        STATUS_NOTIFY_ERROR,
    }

    public delegate void NotifyUpdateAlbumInfoEventHandler(_EAlbumStatus lStatus);
    public delegate void NotifyPlayEndEventHandler();

    public class DeviceIORipCDDevice : IDeviceIODevice
    {
        /// <summary>Raised when a CD-Text or FreeDB lookup ends.</summary>
        public event NotifyUpdateAlbumInfoEventHandler NotifyUpdateAlbumInfo;

        /// <summary>Raised when the track started by PlayTrack stops playing by itself.</summary>
        public event NotifyPlayEndEventHandler NotifyPlayEnd;

        public uint GetCodecCount() { return 0; }

        public string GetCodecName(uint index)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        /// <summary>Reads the disc's CD-Text: there is none here.</summary>
        public void GetCDText()
        {
            NotifyUpdateAlbumInfo?.Invoke(_EAlbumStatus.STATUS_NOTIFY_NOTEXIST);
        }

        /// <summary>Looks the disc up in FreeDB: no entry is found here.</summary>
        public void GetFreeDBInfo()
        {
            NotifyUpdateAlbumInfo?.Invoke(_EAlbumStatus.STATUS_NOTIFY_FREEDB_FAIL);
        }

        /// <summary>Plays a track of the disc: there is nothing to play, so it ends at once.</summary>
        public void PlayTrack(uint titleIndex)
        {
            NotifyPlayEnd?.Invoke();
        }

        public void StopPlay() { }
    }
}
