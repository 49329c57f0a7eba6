namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Capture view model of the DV importer: the DV data model and what the current deck and tape
    /// are (HDV, a 16:9 DV tape, able to split by scene).
    /// </summary>
    public class DVImportViewModel : CaptureDeviceViewModel
    {
        DVImportDataModel _DVImportDataModel;

        public DVImportViewModel()
        {
            // Reading the property creates the data model before the commands are bound to it.
            CreateCommand(this.DVImportDataModel);
        }

        public DVImportDataModel DVImportDataModel
        {
            get
            {
                if (_DVImportDataModel == null)
                {
                    _DVImportDataModel = new DVImportDataModel();
                }
                return _DVImportDataModel;
            }
        }

        public bool IsHDV { get; set; }

        public bool Is16_9DVTape { get; set; }

        public bool CanSplitByScene { get; set; }
    }
}
