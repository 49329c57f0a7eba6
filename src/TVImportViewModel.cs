/*
 * View model for TV capture import. It creates its TVImportDataModel lazily and passes it to
 * CreateCommand in the constructor, and it holds two plain flags, one for analog TV and one for
 * hardware-encoded analog TV.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.SharedUI;
using UnifiedDeviceIOLib;
namespace Cyrofen.FensaVik.MediaImporter
{
    public class TVImportViewModel : CaptureDeviceViewModel
    {

        #region init data model members
        TVImportDataModel _TVImportDataModel;
        #endregion

        #region member declarations
        bool _IsHWEncodeAnalotTV;
        /// <summary>
        /// Analog TV defaults to true, and the hardware-encoder flag defaults to false.
        /// </summary>
        private bool _IsAnalogTV = true;
        #endregion

        #region constructor/destructor
        public TVImportViewModel()
        {
            // Reading the property creates the data model, so it exists before CreateCommand
            // receives it.
            CreateCommand(this.TVImportDataModel);
        }
        #endregion

        #region data models
        public TVImportDataModel TVImportDataModel
        {
            get
            {
                // Created on first read; later reads return the same instance.
                if (_TVImportDataModel == null)
                {
                    _TVImportDataModel = new TVImportDataModel();
                }
                return _TVImportDataModel;
            }
        }
        public bool IsAnalogTV
        {
            get
            {
                return _IsAnalogTV;
            }
            set
            {
                _IsAnalogTV = value;
            }
        }

        public bool IsHWEncoderAnalogTV
        {
            get { return _IsHWEncodeAnalotTV; }
            set { _IsHWEncodeAnalotTV = value; }
        }
        #endregion
    }
}
