/*
 * Configures the DV settings panel: the auto-scan controls by mode, and either the re-encode
 * video-format section or the burn-format section, after which the aspect-ratio choices follow the
 * capture ratio. ChangeMode resets the ratio to 4:3, and a later ShowVideoFormat call decides
 * whether that choice stays.
 */
using System.Windows;
using System.Windows.Controls;
using Cyrofen.FensaVik.DeviceIOWrapper;
namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for DVSettingPanel.xaml
    /// </summary>
    public partial class DVSettingPanel : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DVSettingPanel()
        {
            InitializeComponent();
            // With this path, setting SelectedValue later picks the item whose Format property
            // equals the given BurnFormat.
            BurnFormatComboBox.SelectedValuePath = "Format";
            BurnFormatComboBox.Items.Add(new BurnFormatClass("MPEG2", BurnFormat.MPEG2));
            BurnFormatComboBox.Items.Add(new BurnFormatClass("H.264", BurnFormat.H264));
        }
        /// <summary>
        /// show the panel according current mode
        /// </summary>
        /// <param name="bIsAutoScanMode">whether it's in auto scan mode</param>
        public void ChangeMode(bool bIsAutoScanMode)
        {
            ScanPosStack.Visibility = ScanSpeedStack.Visibility = bIsAutoScanMode ? Visibility.Visible : Visibility.Collapsed;
            Ratio4_3RadioButton.IsChecked = true;
            ScanStartPosComboBox.IsEnabled =ScanSpeedComboBox.IsEnabled= bIsAutoScanMode;
        }
        /// <summary>
        /// show burn format or video if the current mode is set to event file re-encode or burn to disc
        /// </summary>
        /// <param name="bIsToEvent">whether it's in re-encode</param>
        public void ShowVideoFormat(bool bIsToEvent, BurnFormat burnFormat,CaptureRatio captureRatio)
        {
            VideoFormatStackPanel.IsEnabled = bIsToEvent;
            // Hidden, unlike Collapsed, keeps the layout space of the section that is not shown.
            VideoFormatStackPanel.Visibility = bIsToEvent ? Visibility.Visible : Visibility.Hidden;

            BurnFormatStackPanel.IsEnabled = !bIsToEvent;
            BurnFormatStackPanel.Visibility = bIsToEvent ? Visibility.Hidden : Visibility.Visible;
            if (!bIsToEvent)
            {
                BurnFormatComboBox.SelectedValue = burnFormat;
            }

            // The ratio choices are only touched when the aspect-ratio section's visibility
            // matches this panel's own; for example, when the section is Collapsed inside a
            // visible panel, the method stops here.
            if (AspectRadioStackPanel.Visibility != this.Visibility)
                return;
            if (captureRatio == CaptureRatio._16TO9)
            {
                // A 16:9 capture allows only 16:9, so the 4:3 option is removed and the choice is
                // locked.
                Ratio16_9RadioButton.IsChecked = true;
                Ratio4_3RadioButton.Visibility = Visibility.Collapsed;
                AspectRadioStackPanel.IsEnabled = false;
            }
            else if(captureRatio==CaptureRatio._4TO3)
            {
                // For 4:3, an earlier choice is kept, and 4:3 becomes the default only when
                // neither option is checked.
                if (Ratio16_9RadioButton.IsChecked == false && Ratio4_3RadioButton.IsChecked == false)
                    Ratio4_3RadioButton.IsChecked=true;
                Ratio4_3RadioButton.Visibility = Visibility.Visible;
                AspectRadioStackPanel.IsEnabled = true;
            }
            else
            {
                // Any other ratio, such as unknown, leaves nothing selected and the section
                // disabled.
                Ratio16_9RadioButton.IsChecked = Ratio4_3RadioButton.IsChecked = false;
                Ratio4_3RadioButton.Visibility = Visibility.Visible;
                AspectRadioStackPanel.IsEnabled = false;
            }
        }
    }
}
