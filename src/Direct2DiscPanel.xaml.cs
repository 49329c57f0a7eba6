/*
 * Code-behind for a user control that only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for Direct2DiscPanel.xaml
    /// </summary>
    public partial class Direct2DiscPanel : UserControl
    {
        public Direct2DiscPanel()
        {
            InitializeComponent();
        }
    }
}
