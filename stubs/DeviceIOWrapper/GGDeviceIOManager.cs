// Stand-in for the host's DeviceIOWrapper library: the device manager that enumerates devices and
// imports their items, raising its results as events. Devices are plain stand-ins: the list starts
// empty; a file device (a folder or drive) does its work with System.IO.
using System;
using System.Collections.Generic;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public partial class GGDeviceIOManager
    {
        private static GGDeviceIOManager _instance;

        protected GGDeviceIOManager() { }

        public static GGDeviceIOManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GGDeviceIOManager();
            }
            return _instance;
        }

        public List<MediaDevice> DeviceList { get; } = new List<MediaDevice>();
        public bool IsEnuming { get; protected set; }
        public bool IsImporting { get; protected set; }

        public event DeviceChangedEventHandler DeviceAdded;
        public event DeviceChangedEventHandler DeviceRemoved;
        public event ImportNotifyEventHandler ImportMediaItemNotify;
        public event ImportDVDNotifyEventHandler ImportDVDItemNotify;
        public event ImportScannerEventHandler ImportScannerItemNotify;
        public event ImportRipCDNotifyEventHandler ImportRipCDItemNofity;
        public event ImportTapeNotifyEventHandler ImportTapeItemNotify;
        public event MoreParameterDelegate ImportCompleted;
        public event ImportCompletedEventHandler ImportCompletedEx;

        protected bool StopEnum { get; set; }
        protected bool StopImport { get; set; }

        public void SetStopEnumFlag() { StopEnum = true; }
        public void SetStopImportFlag() { StopImport = true; }
        public void StopCreateImage() { }

        public void UnInitSpecificDevice(MediaDevice device) { }

        /// <summary>The device layer does its work and tells its events on a thread of its own.</summary>
        protected static void StartWorker(System.Threading.ThreadStart work)
        {
            new System.Threading.Thread(work) { IsBackground = true }.Start();
        }

        protected void RaiseImportMediaItemNotify(string filePath, short fileProgress, short progress, string importPath)
        {
            ImportMediaItemNotify?.Invoke(filePath, fileProgress, progress, importPath);
        }

        protected void RaiseImportCompleted(object[] results)
        {
            ImportCompleted?.Invoke(results);
        }

        protected void RaiseImportCompletedEx(System.Collections.Hashtable importItemsTable, bool isAllItemsImported)
        {
            ImportCompletedEx?.Invoke(importItemsTable, isAllItemsImported);
        }
    }

    public partial class MediaDevice
    {
        public string DeviceName { get; set; }
        public UnifiedDeviceIOLib.IDeviceIODevice DeviceIODevice { get; set; }
        public override string ToString() { return DeviceName; }
    }

    /// <summary>The host's error reporting: it traces the error.</summary>
    public static class ImportHelper
    {
        public static void ForceGC()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public static void ShowExceptionMessage(Exception ex, string message, string source, params string[] details)
        {
            System.Diagnostics.Trace.WriteLine(source + " " + message + (ex != null ? ": " + ex : ""));
        }
    }
}
