using System.Collections.Generic;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The import page's entries: one instance of each importer that the page has an icon for
    /// (Resources/Images/ImportFrom*.png). The base classes FileBaseDevicePlugin and
    /// USBBaseDevicePlugin and the OEM VideoImportPlugin are not listed.
    /// </summary>
    public class MediaImporterDataModel
    {
        public MediaImporterDataModel()
        {
            EntryPoints = new List<DeviceImportPlugin>
            {
                new ScannerImportPlugin(), new MediaItemImportPlugin(), new DSCImportPlugin(), new MobileImportPlugin(),
                new CamcorderImportPlugin(), new DVDImportPlugin(), new AudioDiscImportPlugin(), new WebcamImportPlugin(),
                new DVImportPlugin(), new TVImportPlugin()
            };
        }

        public IList<DeviceImportPlugin> EntryPoints { get; private set; }
    }
}
