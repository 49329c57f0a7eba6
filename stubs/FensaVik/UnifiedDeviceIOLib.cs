// Stand-in for the host's UnifiedDeviceIOLib COM interop library: only the members that src/ calls.
namespace UnifiedDeviceIOLib
{
    public enum _EDVDDevObjType
    {
        EDVDDevObjType_Unknown = 0,
        EDVDDevObjType_VideoCD,
        EDVDDevObjType_AudioCD,
        EDVDDevObjType_AllCD,
    }
}

namespace UnifiedDeviceIOLib
{
    /// <summary>A device as the device layer exposes it.</summary>
    public interface IDeviceIODevice
    {
    }

    /// <summary>A title or chapter on a video disc.</summary>
    public class DVDObject
    {
        public ulong ObjectSize { get; set; }
        public ulong GetObjectSize() { return ObjectSize; }
    }
}
