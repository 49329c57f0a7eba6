// Stand-in for the host's UnifiedDeviceIOLib COM interop library: the DV deck's transport modes,
// actions, status values and tape-scan events, with only the members that src/ calls.
namespace UnifiedDeviceIOLib
{
    public enum _ETapeDeviceControlMode
    {
        ePLUGIN_TAPEDEVICE_CONTROLMODE_STOP = 0,
        ePLUGIN_TAPEDEVICE_CONTROLMODE_PLAY,
        ePLUGIN_TAPEDEVICE_CONTROLMODE_PAUSE,
        ePLUGIN_TAPEDEVICE_CONTROLMODE_RW,
    }

    public enum _ETapeDeviceControlStatus
    {
        ePLUGIN_TAPEDEVICE_CONTROLSTATUS_MARKIN = 0,
    }

    public enum _ETapeDeviceExeAction
    {
        ePLUGIN_TAPEDEVICE_EXEACTION_STOP = 0,
        ePLUGIN_TAPEDEVICE_EXEACTION_PLAY,
        ePLUGIN_TAPEDEVICE_EXEACTION_PAUSE,
        ePLUGIN_TAPEDEVICE_EXEACTION_FF,
        ePLUGIN_TAPEDEVICE_EXEACTION_RW,
        ePLUGIN_TAPEDEVICE_EXEACTION_GOTOSPOINT,
    }

    public enum _ETapeDeviceScanEventType
    {
        ePLUGIN_TAPEDEVICE_SCAN_EVENT_BEGIN = 0,
        ePLUGIN_TAPEDEVICE_SCAN_EVENT_END,
        ePLUGIN_TAPEDEVICE_SCAN_EVENT_FINISH,
    }
}
