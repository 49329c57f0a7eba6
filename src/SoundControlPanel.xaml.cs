/*
 * Code-behind for the SoundControlPanel user control; its constructor only loads the XAML-defined
 * content.
 */
namespace Cyrofen.FensaVik.MediaImporter {
    
    
    /// <summary>
    /// SoundControlPanel
    /// </summary>
    public partial class SoundControlPanel : System.Windows.Controls.UserControl {
        
        public SoundControlPanel() {
            InitializeComponent();
        }
    }
}
