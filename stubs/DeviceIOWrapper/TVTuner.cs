// Stand-in for the host's DeviceIOWrapper library: the TV capture card (tuner) and its regions and
// channels, with only the members that src/ calls or its views bind. No card is listed
// and its lists start empty, a setting that needs a card is refused or ignored and
// a scan never starts.
using System.Collections.Generic;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void TVScanNotifyEventHandler(TVChannelInfo ChannelInfo, uint nChannelIndex, int lScanPercentage);

    public class MediaCaptureCardDevice : MediaCaptureDevice
    {
        public bool IsHWEncoderAnalogTV { get; set; }
    }

    /// <summary>A region the tuner can scan (the region combo boxes show CountryName).</summary>
    public class CountryClass
    {
        public int CountryCode { get; set; }
        public string CountryName { get; set; }
        public _ECapDevTVSystem TVSystem { get; set; }
    }

    /// <summary>A channel found by a scan (the channel table shows Channel, Name and Program).</summary>
    public class TVChannelInfo
    {
        public int Channel { get; set; }
        public string Name { get; set; }
        public string Program { get; set; }
        public int CanUse { get; set; }
    }

    public class TVChannelRange
    {
        public int MinChannel { get; set; }
        public int MaxChannel { get; set; }
    }

    public partial class GGDeviceIOManager
    {
        public event TVScanNotifyEventHandler TVScanNotify;

        public List<_ECapDevPhysicalConnectorType> GetTVVideoInputSrcList(IDeviceIODevice device) { return new List<_ECapDevPhysicalConnectorType>(); }
        public List<string> GetTVAudioInputSrcList(IDeviceIODevice device) { return new List<string>(); }
        public List<CountryClass> GetTVCountryList(IDeviceIODevice device) { return new List<CountryClass>(); }
        public List<TVChannelInfo> GetTVChannelList(IDeviceIODevice device) { return new List<TVChannelInfo>(); }
        public List<_ECapDevTVAnalogAudioMode> GetAnalogTVAudioSupport(IDeviceIODevice device) { return new List<_ECapDevTVAnalogAudioMode>(); }

        /// <summary>-1: nothing can be read without a card.</summary>
        public int GetTVCurrentVideoInputSrc(IDeviceIODevice device) { return -1; }
        public int GetTVCurrentAudioInputSrc(IDeviceIODevice device) { return -1; }
        public int GetTVCurrentCountry(IDeviceIODevice device) { return -1; }
        public int GetTVCurrentChannel(IDeviceIODevice device) { return -1; }
        /// <summary>Neither cable nor antenna without a card.</summary>
        public _ECapDevTVInputSignalType GetTVCurrentInputSignalType(IDeviceIODevice device) { return default(_ECapDevTVInputSignalType); }
        /// <summary>0..0: no channel.</summary>
        public TVChannelRange GetTVChannelRange(IDeviceIODevice device) { return new TVChannelRange(); }
        public int IsTVChannelTableExist(IDeviceIODevice device) { return 0; }
        public int IsHWEncoderAnalogTV(IDeviceIODevice device) { return 0; }
        public CaptureResolution GetVideoFrameSize(IDeviceIODevice device) { return new CaptureResolution(); }
        public uint GetVideoFormatBitRate(IDeviceIODevice device) { return 0; }

        public void SetTVCurrentVideoInputSrc(IDeviceIODevice device, int nIndex) { }
        public void SetTVCurrentAudioInputSrc(IDeviceIODevice device, int nIndex) { }
        public void SetTVCurrentChannel(IDeviceIODevice device, int nChannel) { }
        public void SetTVCurrentAnalogInputSignalType(IDeviceIODevice device, _ECapDevTVInputSignalType signalType) { }
        public void SetCurrentAnalogTVAudioMode(IDeviceIODevice device, _ECapDevTVAnalogAudioMode audioMode) { }
        public void SwitchDTVLanguage(IDeviceIODevice device) { }
        /// <summary>Refused: there is no card to take the region.</summary>
        public bool SetTVCurrentCountry(IDeviceIODevice device, int nCountry) { return false; }
        public void StartTVAutoScan(IDeviceIODevice device) { }
        public void StopTVAutoScan(IDeviceIODevice device) { }
    }
}
