namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The view model of the file importers: the data model (created on first access, then the same
    /// instance), whether the current source is browsed as files or as a video disc, and the
    /// subtitle and language chosen for a disc import.
    /// </summary>
    public class MediaItemImportViewModel
    {
        private MediaItemImportDataModel _MediaItemImportDataModel;

        public MediaItemImportDataModel MediaItemImportDataModel
        {
            get
            {
                if (_MediaItemImportDataModel == null)
                    _MediaItemImportDataModel = new MediaItemImportDataModel();

                return _MediaItemImportDataModel;
            }
        }

        public DeviceMode DeviceMode { get; set; } = DeviceMode.File;

        public string SubTitle { get; set; }

        public string Language { get; set; }
    }
}
