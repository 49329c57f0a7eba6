using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The bottom bar of an import page: the progress of listing the device's items, the option to
    /// skip items already imported, and the Import and Exit buttons.
    /// </summary>
    public partial class ImportControlPanel : UserControl
    {
        public ImportControlPanel()
        {
            InitializeComponent();
        }
    }
}
