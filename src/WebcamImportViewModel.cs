/*
 * Binds the inherited video and image capture commands to a WebcamImportDataModel created lazily
 * on first access. The constructor reads that property, so the model exists before CreateCommand
 * receives it.
 */
using Cyrofen.FensaVik.Core;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class WebcamImportViewModel : CaptureDeviceViewModel
    {
        #region Constructors

        public WebcamImportViewModel()
        {
            CreateCommand(WebcamImportDataModel);
        }

        #endregion

        #region Properties

        public WebcamImportDataModel WebcamImportDataModel
        {
            get
            {
                if (null == _WebcamImportDataModel)
                {
                    _WebcamImportDataModel = new WebcamImportDataModel();
                }

                return _WebcamImportDataModel;
            }
        }

        #endregion

        #region Variables

        private WebcamImportDataModel _WebcamImportDataModel = null;

        #endregion
    }
}
