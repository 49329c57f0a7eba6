/*
 * Wraps a single MediaImporterDataModel that is created in the constructor and exposed read-only,
 * so everything reading one view model instance shares the same data model for that instance's
 * lifetime.
 */
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class MediaImporterViewModel
    {
        MediaImporterDataModel _MediaImporterDataModel;

        public MediaImporterViewModel()
        {
            _MediaImporterDataModel = new MediaImporterDataModel();
        }

        public MediaImporterDataModel MediaImporterDataModel
        {
            get
            {
                return _MediaImporterDataModel;
            }
        }

    }
}
