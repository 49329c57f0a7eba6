// Stand-in for the host's DeviceIOWrapper library: the parts of the file importers that are not the
// file device (FileDevice.cs). Still cameras, mobile phones and video discs are plain stand-ins: none
// is detected, and no disc can be read, so a disc listing fails and a disc import copies nothing.
// There is no player, so no item can be played in its thumbnail.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void EnumDVDItemEventHandler(int nProgress);
    public delegate void EnumDVDItemCompletedEventHandler(_EDVDDevDiscFormat discFormat, List<ImportDVDItem> dvdTitleList, List<ImportDVDItem> dvdChapterList, List<string> subtitleList, List<string> languageList);
    public delegate void GetDVDThumbnailReadyEventHandler(DVDObject dvdObject);

    public class MediaDSCDevice : MediaFileDevice
    {
    }

    public class MediaMobileDevice : MediaFileDevice
    {
    }

    public class MediaVideoDiscDevice : MediaDevice
    {
        public string DVDPath { get; set; }
    }

    public partial class ImportDVDItem
    {
        /// <summary>No disc reader makes a picture here; the thumbnail is told changed.</summary>
        public void CreateAndNotifyImageChanged(bool bNotify)
        {
            if (bNotify)
            {
                OnPropertyChanged("Thumbnail");
            }
        }
    }

    public partial class GGDeviceIOManager
    {
        public event EnumDVDItemEventHandler EnumDVDItemNotify;
        public event EnumDVDItemCompletedEventHandler EnumDVDItemCompleted;
        public event VoidOneDelegate EnumDVDFailed;
        public event GetDVDThumbnailReadyEventHandler GetDVDThumbnailReadyNotify;
        public event VoidDelegate PlayEndNotify;

        /// <summary>
        /// No disc can be read here: the listing fails (the disc is not protected), told from a
        /// worker thread once the call has returned, as the device layer tells it.
        /// </summary>
        public void EnumDVDDeviceObjects(IDeviceIODevice device, bool bAVCHD, bool bBDMV, bool bAVCREC, bool bBDAV)
        {
            StartWorker(() => EnumDVDFailed?.Invoke(_EDVDDevProtectionType.eDVD_DEV_DISC_PROTECTION_NOT_PROTECTED));
        }

        /// <summary>A folder is a video disc's when it holds a VIDEO_TS or BDMV folder.</summary>
        public bool IsValidDVDPath(IDeviceIODevice device, string path)
        {
            return Directory.Exists(Path.Combine(path, "VIDEO_TS")) || Directory.Exists(Path.Combine(path, "BDMV"));
        }

        public void SetDVDPath(IDeviceIODevice device, string path) { }

        /// <summary>No disc can be read here: nothing is copied and the import ends unfinished.</summary>
        public void ImportDVDItemsEx(IDeviceIODevice device, IList importItemLists, IList importFolderList, string subTitle, string language)
        {
            RaiseImportCompletedEx(new Hashtable(), false);
        }

        /// <summary>There is no player: no item can be played.</summary>
        public int GetItemPlayBackCap(object fileObject)
        {
            return 0;
        }

        public void PlayObject(IDeviceIODevice device, ImportItem item, int nHandle, bool bIsFile) { }

        public void StopPlay() { }
    }
}
