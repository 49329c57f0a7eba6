/*
 * Code-behind for a user control that only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for ImportingView.xaml
    /// </summary>
    public partial class ImportingView : UserControl
    {
        public ImportingView()
        {
            InitializeComponent();
        }
    }
}
