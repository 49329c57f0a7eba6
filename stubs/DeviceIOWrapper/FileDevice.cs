// Stand-in for the host's DeviceIOWrapper library: the file device. A folder or drive is a device,
// and its work is done with System.IO: the ready drives are listed when the file category is
// initialized; EnumFileDeviceObjects lists the media files of a folder (as ImportFileItem with their
// media type), telling them one by one and then that the list is complete; ImportFileItemsEx copies
// the chosen items into the folders it is given, telling the progress per file and then the copied
// paths by folder. An item's thumbnail is read from its picture file when the UI thread is idle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Cyrofen.FensaVik.SharedUI;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void EnumMediaItemEventHandler(ImportFileItem mediaItem, bool bFirst, int nProgress);

    /// <summary>The device layer's side of a folder or drive.</summary>
    public class FileDeviceIODevice : IDeviceIODevice
    {
        public FileDeviceIODevice(string rootPath)
        {
            RootPath = rootPath;
        }

        public string RootPath { get; private set; }
    }

    /// <summary>A folder or drive whose media files are imported.</summary>
    public class MediaFileDevice : MediaDevice
    {
        protected MediaFileDevice() { }

        public MediaFileDevice(string deviceName, string rootPath, _EDeviceType deviceType)
        {
            DeviceName = deviceName;
            RootPath = rootPath;
            DeviceType = deviceType;
            DeviceCategory = (uint)_EDeviceCategory.eDEVCAT_FILE;
            DeviceIODevice = new FileDeviceIODevice(rootPath);
        }

        public string RootPath { get; private set; }
    }

    public partial class ImportFileItem
    {
        private DispatcherOperation _ThumbnailOperation;

        /// <summary>The file as the device knows it (its FileInfo).</summary>
        public object FileObject { get; set; }

        /// <summary>1 once the item is known to be playable.</summary>
        public int PlayCapability { get; set; }

        /// <summary>
        /// Queues the thumbnail on the calling (UI) thread's dispatcher for when it is idle; the
        /// completion is told through GetThumbnailCompletedEventHandler, unsuccessful when a picture
        /// file can't be read.
        /// </summary>
        public void InitImageSource()
        {
            _ThumbnailOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(CreateThumbnail));
        }

        /// <summary>A thumbnail not made yet is no longer made.</summary>
        public override void ItemClearMemory()
        {
            if (_ThumbnailOperation != null)
            {
                _ThumbnailOperation.Abort();
                _ThumbnailOperation = null;
            }
            base.ItemClearMemory();
        }

        private void CreateThumbnail()
        {
            _ThumbnailOperation = null;
            bool isSuccess = true;
            if (MediaType == _EFileMediaType.kImage)
            {
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.DecodePixelWidth = 160;
                    image.UriSource = new Uri(FilePath);
                    image.EndInit();
                    image.Freeze();
                    Thumbnail = image;
                }
                catch (NotSupportedException) { isSuccess = false; }
                catch (FileFormatException) { isSuccess = false; }
                catch (IOException) { isSuccess = false; }
                catch (UnauthorizedAccessException) { isSuccess = false; }
            }
            OnThumbnailCompleted(isSuccess);
        }
    }

    public partial class GGDeviceIOManager
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".jpe", ".png", ".bmp", ".gif", ".tif", ".tiff" };
        private static readonly string[] VideoExtensions = { ".avi", ".mpg", ".mpeg", ".mp4", ".m4v", ".mov", ".wmv", ".asf", ".mts", ".m2ts", ".mod", ".tod", ".3gp", ".mkv", ".vob" };
        private static readonly string[] AudioExtensions = { ".mp3", ".wma", ".wav", ".m4a", ".aac", ".ogg", ".flac" };

        public event EnumMediaItemEventHandler EnumMediaItemNotify;
        public event VoidDelegate EnumMediaItemCompleted;

        /// <summary>Lists every ready drive as a file device, once.</summary>
        private void InitFileDevices(_EDeviceCategory category)
        {
            if ((category & _EDeviceCategory.eDEVCAT_FILE) == 0)
            {
                return;
            }
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName;
                if (!drive.IsReady || DeviceList.Exists(d => d is MediaFileDevice && ((MediaFileDevice)d).RootPath == root))
                {
                    continue;
                }
                string name = string.IsNullOrEmpty(drive.VolumeLabel) ? drive.Name : drive.VolumeLabel + " (" + drive.Name + ")";
                _EDeviceType type = drive.DriveType == DriveType.Removable ? _EDeviceType.eDEVICE_TYPE_REMOVABLE_DISK :
                    drive.DriveType == DriveType.CDRom ? _EDeviceType.eDEVICE_TYPE_CDROM : _EDeviceType.eDEVICE_TYPE_STORAGE;
                DeviceList.Add(new MediaFileDevice(name, root, type));
            }
        }

        /// <summary>
        /// Lists, on a worker thread, the media files of the folder (of the device's root when no
        /// folder is given; with its sub-folders when nSearchSubFolder is 1) that the filter asks
        /// for. Each is told with whether it is the first and the progress (100 with the last), then
        /// the completion; a stopped listing tells no completion.
        /// </summary>
        public void EnumFileDeviceObjects(IDeviceIODevice device, string folderPath, int nSearchSubFolder, _EFileObjectEnumFilter fileObjectEnumFilter)
        {
            FileDeviceIODevice fileDevice = device as FileDeviceIODevice;
            string folder = folderPath ?? (fileDevice == null ? null : fileDevice.RootPath);
            StopEnum = false;
            IsEnuming = true;
            StartWorker(() => EnumFiles(folder, nSearchSubFolder == 1, fileObjectEnumFilter));
        }

        private void EnumFiles(string folder, bool bRecursive, _EFileObjectEnumFilter filter)
        {
            List<string> files = new List<string>();
            if (folder != null && Directory.Exists(folder))
            {
                EnumerationOptions options = new EnumerationOptions { RecurseSubdirectories = bRecursive, IgnoreInaccessible = true };
                foreach (string file in Directory.EnumerateFiles(folder, "*", options))
                {
                    _EFileMediaType type = GetFileMediaType(file);
                    if ((type == _EFileMediaType.kImage && (filter & _EFileObjectEnumFilter.eFILE_OBJECT_ENUM_CAP_PICTURE) != 0) ||
                        (type == _EFileMediaType.kVideo && (filter & _EFileObjectEnumFilter.eFILE_OBJECT_ENUM_CAP_VIDEO) != 0) ||
                        (type == _EFileMediaType.kAudio && (filter & _EFileObjectEnumFilter.eFILE_OBJECT_ENUM_CAP_AUDIO) != 0))
                    {
                        files.Add(file);
                    }
                }
            }

            for (int i = 0; i < files.Count && !StopEnum; i++)
            {
                FileInfo info = new FileInfo(files[i]);
                ImportFileItem item = new ImportFileItem(files[i]);
                item.MediaType = GetFileMediaType(files[i]);
                item.ItemSize = info.Length;
                item.FileCreateTime = ToFileTime(info.CreationTime);
                item.FileLastWriteTime = ToFileTime(info.LastWriteTime);
                item.FileObject = info;
                EnumMediaItemNotify?.Invoke(item, i == 0, (i + 1) * 100 / files.Count);
            }

            bool bStopped = StopEnum;
            IsEnuming = false;
            if (!bStopped)
            {
                EnumMediaItemCompleted?.Invoke();
            }
        }

        private static _EFileMediaType GetFileMediaType(string path)
        {
            string extension = Path.GetExtension(path).ToLowerInvariant();
            if (Array.IndexOf(ImageExtensions, extension) >= 0)
                return _EFileMediaType.kImage;
            if (Array.IndexOf(VideoExtensions, extension) >= 0)
                return _EFileMediaType.kVideo;
            if (Array.IndexOf(AudioExtensions, extension) >= 0)
                return _EFileMediaType.kAudio;
            return _EFileMediaType.kUnknown;
        }

        private static Win32API.FILETIME ToFileTime(DateTime time)
        {
            long fileTime = time.ToFileTime();
            return new Win32API.FILETIME { dwLowDateTime = (uint)fileTime, dwHighDateTime = (uint)(fileTime >> 32) };
        }

        /// <summary>
        /// Copies, on a worker thread, the items of each list into the folder of the same index
        /// (made if missing; a name already there gets " (2)", " (3)" ...), keeping the files'
        /// dates. Each copied block tells the item's and the whole import's progress; at the end the
        /// copied paths are told by folder, and whether every item was copied.
        /// </summary>
        public void ImportFileItemsEx(IDeviceIODevice device, IList importItemLists, IList importFolderList)
        {
            List<KeyValuePair<string, List<ImportFileItem>>> jobs = new List<KeyValuePair<string, List<ImportFileItem>>>();
            for (int i = 0; i < importItemLists.Count; i++)
            {
                List<ImportFileItem> items = new List<ImportFileItem>();
                foreach (object item in (IList)importItemLists[i])
                {
                    items.Add((ImportFileItem)item);
                }
                jobs.Add(new KeyValuePair<string, List<ImportFileItem>>((string)importFolderList[i], items));
            }
            StopImport = false;
            IsImporting = true;
            StartWorker(() => CopyFiles(jobs));
        }

        private void CopyFiles(List<KeyValuePair<string, List<ImportFileItem>>> jobs)
        {
            int total = 0;
            foreach (KeyValuePair<string, List<ImportFileItem>> job in jobs)
            {
                total += job.Value.Count;
            }
            int done = 0;
            bool bAllImported = true;
            Hashtable importItemsTable = new Hashtable();
            foreach (KeyValuePair<string, List<ImportFileItem>> job in jobs)
            {
                List<string> paths = importItemsTable[job.Key] as List<string> ?? new List<string>();
                try
                {
                    Directory.CreateDirectory(job.Key);
                }
                catch (IOException) { bAllImported = false; done += job.Value.Count; continue; }
                catch (UnauthorizedAccessException) { bAllImported = false; done += job.Value.Count; continue; }

                foreach (ImportFileItem item in job.Value)
                {
                    if (StopImport)
                        break;
                    string target = GetFreePath(Path.Combine(job.Key, item.FileName));
                    if (CopyFile(item.FilePath, target, done, total))
                        paths.Add(target);
                    else
                        bAllImported = false;
                    done++;
                }
                if (paths.Count > 0)
                    importItemsTable[job.Key] = paths;
            }
            IsImporting = false;
            RaiseImportCompletedEx(importItemsTable, bAllImported && done == total);
        }

        private bool CopyFile(string source, string target, int done, int total)
        {
            bool bCopied = false, bCreated = false;
            try
            {
                using (FileStream input = File.OpenRead(source))
                using (FileStream output = new FileStream(target, FileMode.CreateNew))
                {
                    bCreated = true;
                    byte[] buffer = new byte[1 << 20];
                    long length = input.Length, copied = 0;
                    short lastProgress = -1;
                    int read;
                    do
                    {
                        if (StopImport)
                            break;
                        read = input.Read(buffer, 0, buffer.Length);
                        output.Write(buffer, 0, read);
                        copied += read;
                        short progress = (short)(length == 0 ? 100 : copied * 100 / length);
                        if (progress != lastProgress)
                        {
                            lastProgress = progress;
                            RaiseImportMediaItemNotify(source, progress, (short)((done * 100 + progress) / total), target);
                        }
                    } while (read > 0);
                    bCopied = !StopImport;
                }
                if (bCopied)
                {
                    File.SetCreationTime(target, File.GetCreationTime(source));
                    File.SetLastWriteTime(target, File.GetLastWriteTime(source));
                }
            }
            catch (IOException) { bCopied = false; }
            catch (UnauthorizedAccessException) { bCopied = false; }

            if (!bCopied && bCreated)
            {
                try { File.Delete(target); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            return bCopied;
        }

        private static string GetFreePath(string path)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int n = 2; File.Exists(path); n++)
            {
                path = Path.Combine(folder, name + " (" + n + ")" + extension);
            }
            return path;
        }
    }
}
