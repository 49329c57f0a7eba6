/*
 * Gives the scanner importer its data model, created when the property is first read and then the
 * same instance on every later read.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public class ScannerImportViewModel
    {
        #region ScannerImportDataModel
        private ScannerImportDataModel _ScannerImportDataModel;
        public ScannerImportDataModel ScannerImportDataModel
        {
            get
            {
                if (_ScannerImportDataModel == null)
                {
                    _ScannerImportDataModel = new ScannerImportDataModel();
                }
                return _ScannerImportDataModel;
            }
        }
        #endregion

        #region ScannerImportViewModel
        /// <summary>
        /// Empty, so no data model exists until the property is first read.
        /// </summary>
        public ScannerImportViewModel()
        {
        }
        #endregion
    }
}
