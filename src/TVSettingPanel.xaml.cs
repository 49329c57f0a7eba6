using System.Windows;
using System.Windows.Controls;
using Cyrofen.FensaVik.DeviceIOWrapper;
namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for TVSettingPanel.xaml: the TV counterpart of DVSettingPanel.
    /// </summary>
    public partial class TVSettingPanel : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TVSettingPanel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// show the panel according to the device
        /// </summary>
        /// <param name="bIsAnalog">whether the device is an analog TV card</param>
        /// <param name="bIsHWEncoder">whether the analog card encodes in hardware</param>
        public void ChangeMode(bool bIsAnalog, bool bIsHWEncoder)
        {
            // Quality and ratio are chosen only when the software encodes analog video; a digital
            // or hardware-encoder card records its own stream (the plug-in then uses no quality
            // and a 4:3 ratio).
            QualityStackPanel.Visibility = AspectRadioStackPanel.Visibility = (bIsAnalog && !bIsHWEncoder) ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// show the video format when recording to a file; a disc sets the format itself
        /// </summary>
        /// <param name="bShowVideoFormat">whether it records to a file</param>
        public void ShowVideoFormat(bool bShowVideoFormat, BurnFormat burnFormat, CaptureRatio captureRatio)
        {
            VideoFormatStackPanel.IsEnabled = bShowVideoFormat;
            VideoFormatStackPanel.Visibility = bShowVideoFormat ? Visibility.Visible : Visibility.Collapsed;

            // The ratio is left to the device while the ratio row is hidden (see ChangeMode).
            if (AspectRadioStackPanel.Visibility != Visibility.Visible)
                return;
            // A 16:9 disc fixes 16:9; otherwise the user's choice stays, 4:3 when none is made.
            if (captureRatio == CaptureRatio.AspectRatio_16_9)
            {
                Ratio16_9RadioButton.IsChecked = true;
                AspectRadioStackPanel.IsEnabled = false;
            }
            else
            {
                if (Ratio16_9RadioButton.IsChecked == false && Ratio4_3RadioButton.IsChecked == false)
                    Ratio4_3RadioButton.IsChecked = true;
                AspectRadioStackPanel.IsEnabled = true;
            }
        }
    }
}
