// Stand-in for the host's RtDevDetectorLib COM interop library: the device-arrival detector. It is
// plain: no device is ever attached, so every snapshot is empty and no arrival is raised. Its enums
// are separate from UnifiedDeviceIOLib's enums of the same names.
using System;

namespace RtDevDetectorLib
{
    /// <summary>Device categories, bit flags. Callers use two spellings; each pair is one value.</summary>
    [Flags]
    public enum _EDeviceCategory
    {
        E_DEVICE_CATEGORY_UNKONWN = 0,
        E_DEVICE_CATEGORY_ROOT = 0x1,
        E_DEVICE_CATEGORY_DSC = 0x2,
        E_DEVICE_CATEGORY_CAM_CORDER = 0x4,
        E_DEVICE_CATEGORY_DV = 0x8,
        E_DEVICE_CATEGORY_TV = 0x10,
        E_DEVICE_CATEGORY_CAPTURE = 0x20,
        E_DEVICE_CATEGORY_DVD_DRIVE = 0x40,
        USBMassStorageDevice = E_DEVICE_CATEGORY_ROOT,
        DigitalCamera = E_DEVICE_CATEGORY_DSC,
        AVCHDCamcorder = E_DEVICE_CATEGORY_CAM_CORDER,
        DVCamcorder = E_DEVICE_CATEGORY_DV,
    }

    public enum _EDeviceType
    {
    }

    public enum _ENotifyEventType
    {
        E_NOTIFY_HARDWARE = 0,
    }

    public delegate void DeviceNotifyEventHandler(_ENotifyEventType eventType, _EDeviceCategory deviceCategory, _EDeviceType deviceType, string deviceName, string pathHint);

    /// <summary>A device of a snapshot.</summary>
    public class DeviceItem
    {
        public _EDeviceCategory m_deviceCategory;
        public _EDeviceType m_deviceType;
        public string m_pPathHint;
    }

    /// <summary>
    /// The detector: Init starts it and Uninit stops it; categories are enabled for notification and
    /// snapshots list the attached devices of some categories (none here).
    /// </summary>
    public class RtDeviceDetectorProxyClass
    {
        public event DeviceNotifyEventHandler OnDeviceAdded { add { } remove { } }
        public event DeviceNotifyEventHandler OnDeviceRemoved { add { } remove { } }

        public bool IsInitialized { get; private set; }

        public void Init() { IsInitialized = true; }
        public void Uninit() { IsInitialized = false; }

        public void EnableDeviceCategory(_EDeviceCategory category) { }
        public void DisableDeviceCategory(_EDeviceCategory category) { }

        public uint CreateDeviceListSnapshot(_EDeviceCategory category) { return 0; }
        public uint CreateDeviceListSnapshotByDrive(_EDeviceCategory category, string drive) { return 0; }

        public DeviceItem GetDeviceItemFromSnapshot(uint index)
        {
            throw new ArgumentOutOfRangeException("index");
        }
    }
}
