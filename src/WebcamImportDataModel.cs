/*
 * Capture data model that adds nothing; every default comes from CaptureDeviceDataModel.
 */
using System.Windows;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class WebcamImportDataModel : CaptureDeviceDataModel
    {
        public WebcamImportDataModel() : base() { }
    }
}
