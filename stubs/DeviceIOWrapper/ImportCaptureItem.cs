// Stand-in for the host's DeviceIOWrapper library: a picture or clip that a capture device made.
using Cyrofen.FensaVik.PluginCommon;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public partial class ImportCaptureItem : ImportItem
    {
        public ImportCaptureItem(string fileName, _EFileMediaType mediaType, IAppService appService)
        {
            FileName = fileName;
            MediaType = mediaType;
        }

        public string FileName { get; private set; }
        public _EFileMediaType MediaType { get; private set; }
    }
}
