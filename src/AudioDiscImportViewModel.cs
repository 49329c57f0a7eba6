/*
 * Exposes one audio disc import data model, which is created on the first read of the property and
 * returned unchanged on every later read.
 */
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.Core;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class AudioDiscImportViewModel
    {
        #region ivars
        private AudioDiscImportDataModel _AudioDiscImportDataModel;
        #endregion

        #region propList
       
        public AudioDiscImportDataModel AudioDiscImportDataModel
        {
            get
            {
                // Lazy creation means the getter never returns null.
                if (_AudioDiscImportDataModel == null)
                    _AudioDiscImportDataModel = new AudioDiscImportDataModel();

                return _AudioDiscImportDataModel;
            }
        }
        #endregion
    }
}
