/*
 * Code-behind for a user control whose whole behavior is loading its XAML-defined content through
 * InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using UnifiedDeviceIOLib;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;
using System.Windows.Threading;

namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class MediaImporterView : UserControl
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public MediaImporterView()
        {
            InitializeComponent();
        }
    }
}
