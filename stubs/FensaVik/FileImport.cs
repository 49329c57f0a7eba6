// Stand-in for the host's libraries, the parts that the file importers (My Computer, still camera,
// mobile phone, DVD/BD, OEM video import) call: the enum filters and disc formats of UnifiedDeviceIOLib,
// Core's media and import types, paths and OEM folders, the Win32 date text, and the media
// library's duplicate check (an item counts as imported when the library holds a file of the same
// size and modification date).
using System;
using System.IO;
using System.Linq;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.SharedUI;

namespace UnifiedDeviceIOLib
{
    /// <summary>The kinds of files a file device lists.</summary>
    [Flags]
    public enum _EFileObjectEnumFilter
    {
        eFILE_OBJECT_ENUM_CAP_PICTURE = 0x1,
        _EFileObjectEnumFilter_Image = eFILE_OBJECT_ENUM_CAP_PICTURE,
        eFILE_OBJECT_ENUM_CAP_VIDEO = 0x2,
        _EFileObjectEnumFilter_Video = eFILE_OBJECT_ENUM_CAP_VIDEO,
        eFILE_OBJECT_ENUM_CAP_AUDIO = 0x4,
    }

    public enum _EDVDDevDiscFormat
    {
        eDVD_DEV_DISC_FORMAT_DVD_VIDEO,
        eDVD_DEV_DISC_FORMAT_DVD_STD,
        eDVD_DEV_DISC_FORMAT_HD_DVD_UDF,
        eDVD_DEV_DISC_FORMAT_HD_DVD_VIDEO,
        eDVD_DEV_DISC_FORMAT_HD_DVD_STD,
        eDVD_DEV_DISC_FORMAT_BDMV,
        eDVD_DEV_DISC_FORMAT_BDAV,
    }

    public enum _EDVDDevProtectionType
    {
        eDVD_DEV_DISC_PROTECTION_NOT_PROTECTED,
    }
}

namespace Cyrofen.FensaVik.Core
{
    public enum MediaType
    {
        Video = 1,
    }

    /// <summary>The kind of media the OEM video import brings in.</summary>
    public enum ImportType
    {
        Image,
        Video,
    }

    public static class UnicodeHelper
    {
        /// <summary>The host gives the short (8.3) form of a path; here the path itself serves.</summary>
        public static string GetShortPath(string path)
        {
            return path;
        }
    }

    public static partial class EnvironmentHelper
    {
        /// <summary>The OEM version's default import folder: Pictures for images, Videos for video.</summary>
        public static string FJ_GetDefaultImportFolder(ImportType importType)
        {
            return importType == ImportType.Image ? GetMyPictures() : GetMyVideos();
        }

        /// <summary>The OEM launcher program is not installed here, so nothing is started.</summary>
        public static void FJ_ExecuteLauncher(bool bWait)
        {
            System.Diagnostics.Trace.WriteLine("No OEM launcher to start", "[EnvironmentHelper]");
        }
    }
}

namespace Cyrofen.FensaVik.SharedUI
{
    public static partial class Win32API
    {
        /// <summary>The local date and time of a file time, to the second (yyyy-MM-dd HH:mm:ss).</summary>
        public static string GetDetailedSystemTime(FILETIME fileTime)
        {
            long ticks = ((long)fileTime.dwHighDateTime << 32) | fileTime.dwLowDateTime;
            return DateTime.FromFileTime(ticks).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}

namespace Cyrofen.FensaVik.PluginCommon
{
    public partial interface IMediaLibrary
    {
        int IsMediaItemDuplicated(string path, ref long fileSize, string modificationDate);
        IMediaItem CreateMediaItem(MediaType mediaType);
        bool IsMediaItemDuplicated(IMediaItem mediaItem);
    }

    public partial class HostMediaLibrary
    {
        /// <summary>
        /// How many library items are files of this size and modification date (and name, when a
        /// path is given).
        /// </summary>
        public int IsMediaItemDuplicated(string path, ref long fileSize, string modificationDate)
        {
            long size = fileSize;
            return _events.SelectMany(e => e.Items).Count(i =>
                i.FileSize == size && File.Exists(i.Uri) &&
                (path == null || string.Equals(Path.GetFileName(i.Uri), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase)) &&
                GetModificationDate(i.Uri) == modificationDate);
        }

        /// <summary>A media item that belongs to no event, to be described and compared.</summary>
        public IMediaItem CreateMediaItem(MediaType mediaType)
        {
            return new HostMediaItem(0, null, null);
        }

        public bool IsMediaItemDuplicated(IMediaItem mediaItem)
        {
            long size = mediaItem.FileSize;
            HostMediaItem item = mediaItem as HostMediaItem;
            return IsMediaItemDuplicated(null, ref size, item == null ? null : item.GetItemInfo("ModificationDate")) > 0;
        }

        private static string GetModificationDate(string path)
        {
            long time = File.GetLastWriteTime(path).ToFileTime();
            Win32API.FILETIME fileTime = new Win32API.FILETIME { dwLowDateTime = (uint)time, dwHighDateTime = (uint)(time >> 32) };
            return Win32API.GetDetailedSystemTime(fileTime);
        }
    }

    public partial class HostMediaItem
    {
        internal string GetItemInfo(string key)
        {
            string value;
            return _info.TryGetValue(key, out value) ? value : null;
        }
    }
}
