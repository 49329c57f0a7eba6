/*
 * Code-behind for a scanner import view; it only loads its markup and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class ScannerImportView : UserControl
    {
        public ScannerImportView()
        {
            InitializeComponent();
        }
    }
}
