using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for WebcamSettingPanel.xaml
    /// </summary>
    public partial class WebcamSettingPanel : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WebcamSettingPanel()
        {
            // Has no logic of its own beyond the layout in the XAML.
            InitializeComponent();
        }        
    }
}
