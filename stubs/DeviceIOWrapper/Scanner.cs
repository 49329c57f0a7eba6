// Stand-in for the host's DeviceIOWrapper library: the scanner. The device is a plain stand-in: no
// scanner is listed (the device list starts empty). Its own scanning application
// is not there, so a scan opens nothing and reports the application closed. Scanned pages that
// exist as files are copied into the import folder with System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void ScannerScanCompletedEventHandler(BitmapSource image, string strFilePath);

    public class MediaScannerDevice : MediaDevice
    {
    }

    public partial class GGDeviceIOManager
    {
        public event ScannerScanCompletedEventHandler ScannerScanCompleted;
        public event VoidOneDelegate ScannerAPClose;

        /// <summary>
        /// The categories of devices the plug-in works with; only the file devices (the drives,
        /// FileDevice.cs) are detected here.
        /// </summary>
        public void InitPluginsByDeviceCategory(_EDeviceCategory category) { InitFileDevices(category); }

        public void ScannerScan(IDeviceIODevice device)
        {
            ScannerAPClose?.Invoke(device);
        }

        /// <summary>
        /// Copies each scanned page into the folder, telling the progress per page, then reports
        /// the imported paths and whether all were imported.
        /// </summary>
        public void ImportScannedImages(IDeviceIODevice device, List<ImportItem> items, string folder)
        {
            List<string> imported = new List<string>();
            IsImporting = true;
            StopImport = false;
            Directory.CreateDirectory(folder);
            for (int i = 0; i < items.Count && !StopImport; i++)
            {
                ImportScannerItem item = items[i] as ImportScannerItem;
                string target = Path.Combine(folder, Path.GetFileName(item.FilePath));
                try
                {
                    File.Copy(item.FilePath, target, true);
                    imported.Add(target);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                ImportScannerItemNotify?.Invoke(i, items.Count, item, (short)((i + 1) * 100 / items.Count));
            }
            IsImporting = false;
            RaiseImportCompleted(new object[] { imported, imported.Count == items.Count });
        }
    }
}
