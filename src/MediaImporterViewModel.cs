using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;
using System.Windows;
using System.Windows.Controls;
using uvmvc.views.explorerview;
using Microsoft.Win32;
using Cyrofen.FensaVik.PluginCommon.NavigationEvents;
using uvmvc.EventParameters;
using System.Windows.Threading;
using uvmvc.views.notifyview.MessageBoxView;
using WinShell.SystemImageList;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Owns the importer's data model, which is created once per view model.
    /// </summary>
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
