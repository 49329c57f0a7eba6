/*
 * Exposes an ImportingDataModel that is created on first access and kept for the view model's
 * lifetime; it holds no commands or other state.
 */
using System.Windows;
using UnifiedDeviceIOLib;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.MediaImporter.Properties;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class ImportingViewModel
    {
        #region Constructors
        
        public ImportingViewModel()
        {
        }

        #endregion
        
        #region Properties

        public ImportingDataModel ImportingDataModel
        {
            get
            {
                // The first get builds the model, and every later get returns that same instance.
                if(null == _ImportingDataModel)
                {
                    _ImportingDataModel = new ImportingDataModel();
                }

                return _ImportingDataModel;
            }
        }    

        #endregion

        #region Functions implements

        private void CreateCommand()
        { 
        }

        #endregion

        #region Variables

        private ImportingDataModel _ImportingDataModel = null;
        #endregion
    }
}
