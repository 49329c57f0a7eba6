/*
 * Holds the importer's list of ImportItem entries; the collection is created with the instance and
 * exposed through a getter-only property, so callers can change its contents but never replace the
 * collection itself.
 */
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.Core;
using System.Windows;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.MediaImporter;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class ImportingDataModel
    {
        public MediaImportCollection<ImportItem> MediaItemList
        {
            get
            {
                return _MediaItemList;
            }
        }
        MediaImportCollection<ImportItem> _MediaItemList = new MediaImportCollection<ImportItem>();

        public ImportingDataModel() { }
    }
}
