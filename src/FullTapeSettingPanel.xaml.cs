using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Shown in the host's mask dialog before the whole tape is captured to a disc: standard or
    /// long play, then Capture or Cancel.
    /// </summary>
    public partial class FullTapeSettingPanel : UserControl
    {
        public FullTapeSettingPanel(string productName)
        {
            InitializeComponent();
            ProductNameTB.Text = productName;
        }
    }
}
