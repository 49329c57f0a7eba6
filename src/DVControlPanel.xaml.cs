/*
 * Code-behind for a control panel whose only logic is that clicking Stop also unchecks the Play
 * button. Everything else comes from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for DVControlPanel.xaml
    /// </summary>
    public partial class DVControlPanel : UserControl
    {
        public DVControlPanel()
        {
            InitializeComponent();

            this.StopButton.Click += new RoutedEventHandler(StopButton_Click);
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            this.PlayButton.IsChecked = false;
        }
    }
}
