// Stand-in for the host's DeviceIOWrapper library: the audio CD drive and the manager's track
// listing and rip. The drive is a plain stand-in: none is listed (the device list starts empty);
// its disc lists no track, and a rip writes no file.
using System.Collections.Generic;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void EnumRipCDItemEventHandler(ImportAudioItem mediaItem, int nProgress);

    public class MediaAudioDiscDevice : MediaDevice
    {
    }

    /// <summary>A track of an audio CD; the names come from CD-Text or FreeDB when found.</summary>
    public partial class ImportAudioItem
    {
        private string _titleName;
        private string _artist;
        private string _album;

        public string TitleName
        {
            get { return _titleName; }
            set { _titleName = value; OnPropertyChanged("TitleName"); }
        }

        public string Artist
        {
            get { return _artist; }
            set { _artist = value; OnPropertyChanged("Artist"); }
        }

        public string Album
        {
            get { return _album; }
            set { _album = value; OnPropertyChanged("Album"); }
        }

        public System.TimeSpan Duration { get; set; }
    }

    public partial class GGDeviceIOManager
    {
        public event VoidDelegate EnumRipCDItemBegin;
        public event EnumRipCDItemEventHandler EnumRipCDItemNofity;
        public event VoidDelegate EnumRipCDItemCompleted;

        /// <summary>Lists the tracks of the disc in the drive: the stand-in's disc has none.</summary>
        public void EnumAudioDiscItem(IDeviceIODevice device)
        {
            IsEnuming = true;
            StopEnum = false;
            EnumRipCDItemBegin?.Invoke();
            IsEnuming = false;
            EnumRipCDItemCompleted?.Invoke();
        }

        /// <summary>
        /// Takes the album names the drive's last lookup found into the track; the stand-in's
        /// drive finds none, so the track keeps its names.
        /// </summary>
        public void UpdateEnumObject(ImportAudioItem item) { }

        /// <summary>
        /// Rips the tracks into the folder in the format, quality and naming rule given. No track
        /// is read here, so none is written: the rip reports no file, and all imported only when
        /// no track was asked for.
        /// </summary>
        public void ImportAudioDiscItems(IDeviceIODevice device, List<ImportItem> items, string folder,
                                         string audioFormat, int quality, int namingRule)
        {
            RaiseImportCompleted(new object[] { new List<string>(), items.Count == 0 });
        }
    }
}
