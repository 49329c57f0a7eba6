/*
 * Code-behind for a user control whose content is defined entirely in XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for SelectImportPluginsView.xaml
    /// </summary>
    public partial class SelectImportPluginsView : UserControl
    {
        public SelectImportPluginsView()
        {
            InitializeComponent();
        }
    }
}
