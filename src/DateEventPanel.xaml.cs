/*
 * Code-behind for a user control that only loads its XAML layout, with no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for DateEventPanel.xaml
    /// </summary>
    public partial class DateEventPanel : UserControl
    {
        public DateEventPanel()
        {
            InitializeComponent();
        }
    }
}
