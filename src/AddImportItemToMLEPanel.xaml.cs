/*
 * Code-behind for a user control with no logic of its own beyond loading its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for AddImportItemToMLEPanel.xaml
    /// </summary>
    public partial class AddImportItemToMLEPanel : UserControl
    {
        public AddImportItemToMLEPanel()
        {
            InitializeComponent();
        }
    }
}
