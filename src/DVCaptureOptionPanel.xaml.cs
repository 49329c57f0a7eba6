using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The DV importer's capture options in manual mode: the whole tape or split by scene for a
    /// capture to an event or folder; the whole tape or a set time, and the time code as subtitles,
    /// for a capture to a disc.
    /// </summary>
    public partial class DVCaptureOptionPanel : UserControl
    {
        public DVCaptureOptionPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the options of the chosen target.
        /// </summary>
        public void ChangeEventDeviceMode(bool isToEvent)
        {
            EventOptionStackPanel.Visibility = isToEvent ? Visibility.Visible : Visibility.Collapsed;
            DeviceOptionStackPanel.Visibility = isToEvent ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
