// Stand-in for the host's DeviceIOWrapper library: the DV deck (MediaDVDevice), a scene found on its
// tape (ImportTapeItem) and the device manager's tape members, with only the members that src/
// calls. No deck is listed, the transport does not move (the deck reads as stopped at
// time code zero), a scan finds no scene, the tape flags read false and an import records no scene.
using System.Collections.Generic;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void EnumTapeItemEventHandler(ImportTapeItem tapeItem, _ETapeDeviceScanEventType lEventType, uint nMarkOut, string strDuration, int nDuration);

    public class MediaDVDevice : MediaCaptureDevice
    {
    }

    /// <summary>A scene of the tape: where it starts and ends (packed time codes) and how long it is.</summary>
    public class ImportTapeItem : ImportItem
    {
        private string _durationString;

        public uint MarkIn { get; set; }
        public uint MarkOut { get; set; }
        public int Duration { get; set; }

        public string DurationString
        {
            get { return _durationString; }
            set { _durationString = value; OnPropertyChanged("DurationString"); }
        }
    }

    public partial class GGDeviceIOManager
    {
        /// <summary>Raised for each scene a scan finds; this stand-in's scan finds none.</summary>
        public event EnumTapeItemEventHandler EnumTapeItemNotify;

        public _ETapeDeviceControlMode GetTapeDeviceControlMode()
        {
            return _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_STOP;
        }

        public uint GetTapeDeviceControlStatus(_ETapeDeviceControlStatus status) { return 0; }
        public void ExeCuteTapeDeviceControl(_ETapeDeviceExeAction action, uint time, int param) { }

        /// <summary>The scan runs (IsEnuming) until it is stopped.</summary>
        public void StartTapeDeviceQuickScan(IDeviceIODevice device, int scanSpeed, int scanPos)
        {
            IsEnuming = true;
        }

        public void StopTapeDeviceQuickScan(IDeviceIODevice device)
        {
            IsEnuming = false;
        }

        /// <summary>
        /// Records the scenes, in the order given, into the folder in the capture format and quality
        /// set on the deck. On a worker thread each scene is told by its index as the deck reaches it;
        /// no scene is recorded here, so the import reports no file, and all imported only when no
        /// scene was asked for.
        /// </summary>
        public void ImportTapeItems(IDeviceIODevice device, List<ImportItem> items, string folder)
        {
            int count = items.Count;
            IsImporting = true;
            StopImport = false;
            StartWorker(() =>
            {
                for (int i = 0; i < count && !StopImport; i++)
                {
                    ImportTapeItemNotify?.Invoke((uint)i, 0, (short)(i * 100 / count), string.Empty);
                }
                IsImporting = false;
                RaiseImportCompleted(new object[] { new List<string>(), count == 0 });
            });
        }

        public bool Is16_9_DVTape(IDeviceIODevice device) { return false; }
        public bool CanSplitByScene(IDeviceIODevice device) { return false; }
        public void EnableTapeDeviceSplitByScene(IDeviceIODevice device, int enable) { }
        public void IncludeTapeDeviceTimeCode(IDeviceIODevice device, int include) { }
        public _ECapDevTimeBase GetDVHDVTimeBase() { return _ECapDevTimeBase._ECapDevTimeBase_input_clock; }
    }
}
