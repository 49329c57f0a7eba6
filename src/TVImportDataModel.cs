/*
 * Holds the choices a TV capture device offers for the importer to show: video inputs, audio
 * inputs, countries, channels and analog audio modes. Each Set method empties its collection and
 * copies the given list in, so repeated calls replace rather than append. The collection instances
 * themselves never change, so anything holding one sees the new contents. Video inputs pass
 * through the InputVideoSrcClass factory, which gives a localized name to four connector types and
 * drops every other type.
 */
using System.Collections.Generic;
using UnifiedDeviceIOLib;
using Cyrofen.FensaVik.DeviceIOWrapper;
namespace Cyrofen.FensaVik.MediaImporter
{
    public class InputVideoSrcClass
    {
        /// <summary>
        /// Returns null for any connector type not listed, which callers must check.
        /// </summary>
        public static InputVideoSrcClass CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType inputVideoSrc)
        {
            switch (inputVideoSrc)
            {
                case _ECapDevPhysicalConnectorType.ECapDevPCTvTuner:
                    return new InputVideoSrcClass(ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SOURCE_TV"), inputVideoSrc);
                case _ECapDevPhysicalConnectorType.ECapDevPCSvideo:
                    return new InputVideoSrcClass(ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SOURCE_S_VIDEO"), inputVideoSrc);
                case _ECapDevPhysicalConnectorType.ECapDevPCVideoTuner:
                    return new InputVideoSrcClass(ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SOURCE_COMPOSITE"), inputVideoSrc);
                case _ECapDevPhysicalConnectorType.ECapDevPCRcaAnalog:
                    return new InputVideoSrcClass(ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SOURCE_YRYBY"), inputVideoSrc);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Protected, so code outside this class and its subclasses makes items only through the
        /// factory.
        /// </summary>
        protected InputVideoSrcClass(string name, _ECapDevPhysicalConnectorType inputVideoSrc)
        {
            this.Name = name;
            this.InputVideoSrc = inputVideoSrc;
 
        }

        public _ECapDevPhysicalConnectorType InputVideoSrc
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;

        }
    }
    public class TVImportDataModel : CaptureDeviceDataModel
    {
        public TVImportDataModel()
        {
            // A new model starts with channel -1, an unknown capture ratio and language 0;
            // clearing the lists later does not reset these.
            CurrentChannel = -1;
            CurrentCaptureRatio = CaptureRatio.UNKNOWN;
            CurrentLanguage = 0;
        }
        public int CurrentChannel
        {
            get;
            set;
        }
        public int CurrentLanguage
        {
            get;
            set;
        }

        /// <summary>
        /// Created once and only ever cleared and refilled, so the properties below always return
        /// the same instances.
        /// </summary>
        private MediaImportCollection<InputVideoSrcClass> _VideoSource = new MediaImportCollection<InputVideoSrcClass>();
        private MediaImportCollection<string> _AudioSource = new MediaImportCollection<string>();
        private MediaImportCollection<CountryClass> _CountryList = new MediaImportCollection<CountryClass>();
        private MediaImportCollection<TVChannelInfo> _ChannelList = new MediaImportCollection<TVChannelInfo>();
        private List<_ECapDevTVAnalogAudioMode> _SupportLanguageList = new List<_ECapDevTVAnalogAudioMode>();
        public MediaImportCollection<InputVideoSrcClass> VideoSource
        {
            get
            {
                return _VideoSource;
            }
        }
        public MediaImportCollection<string> AudioSource
        {
            get
            {
                return _AudioSource;
            }
        }
        public MediaImportCollection<CountryClass> CountryList
        {
            get
            {
                return _CountryList;
            }
        }
        public MediaImportCollection<TVChannelInfo> ChannelList
        {
            get
            {
                return _ChannelList;
            }
        }
        public List<_ECapDevTVAnalogAudioMode> SupportLanguageList
        {
            get
            {
                return _SupportLanguageList;
            }
        }
        public void SetVideoSource(List<_ECapDevPhysicalConnectorType> tvInputVideoSrcList)
        {
            // Cleared first, so passing an empty list leaves no video sources; a null list throws
            // at the foreach after the clear.
            _VideoSource.Clear();
            foreach (_ECapDevPhysicalConnectorType inputVideoSrc in tvInputVideoSrcList)
            {
                InputVideoSrcClass inputVideoSrcClass= InputVideoSrcClass.CreateInputVideoSrcClass(inputVideoSrc);
                // Unsupported connectors come back null and are skipped, so the collection can be
                // shorter than the input list.
                if(inputVideoSrcClass!=null)
                     _VideoSource.Add(inputVideoSrcClass);
            }

        }
        public void SetAudioSource(List<string> tvInputAudioSrcList)
        {
            _AudioSource.Clear();
            foreach (string audioSrc in tvInputAudioSrcList)
            {
                // Copies each string in order, duplicates included.
                _AudioSource.Add(audioSrc);
            }
        }
        public void SetCountryList(List<CountryClass> tvCountryList)
        {
            _CountryList.Clear();
            foreach (CountryClass country in tvCountryList)
            {
                _CountryList.Add(country);
            }
        }

        public void SetTVChannelList(List<TVChannelInfo> tvChannelList)
        {
            _ChannelList.Clear();
            foreach (TVChannelInfo tvChannel in tvChannelList)
            {
                // Replaces the channel list, keeping the order given.
                _ChannelList.Add(tvChannel);
            }
        }
        public void SetTVLanguageList(List<_ECapDevTVAnalogAudioMode> tvAudioList)
        {
            _SupportLanguageList.Clear();
            foreach (_ECapDevTVAnalogAudioMode analogAudioMode in tvAudioList)
            {
                _SupportLanguageList.Add(analogAudioMode);
            }
        }
        protected override void ClearCaptureDataModelMediaItemList()
        {
            _VideoSource.Clear();
            _AudioSource.Clear();
            _CountryList.Clear();
            _ChannelList.Clear();
            _SupportLanguageList.Clear();
        }
    }
}
