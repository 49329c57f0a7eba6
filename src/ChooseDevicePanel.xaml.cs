/*
 * Code-behind for a user control that only loads its XAML-defined layout and adds no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for ChooseDevicePanel.xaml
    /// </summary>
    public partial class ChooseDevicePanel : UserControl
    {
        public ChooseDevicePanel()
        {
            InitializeComponent();
        }
    }
}
