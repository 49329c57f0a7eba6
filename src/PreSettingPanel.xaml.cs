using System.Windows;
using System.Windows.Controls;
using UnifiedDeviceIOLib;
namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for PreSettingPanel.xaml: the first-run overlay of the TV importer (input,
    /// region, cable or antenna, then Next starts the channel scan).
    /// </summary>
    public partial class PreSettingPanel : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PreSettingPanel()
        {
            InitializeComponent();
        }
        public void FadeIn()
        {
            Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The plug-in tests for Collapsed to know the panel is gone.
        /// </summary>
        public void FadeOut()
        {
            Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Exit stays usable, so the user can leave when the device did not open.
        /// </summary>
        public void Enable(bool bIsEnable)
        {
            SettingStackPanel.IsEnabled = NextStepBt.IsEnabled = bIsEnable;
        }
        /// <summary>
        /// The region is asked only for the tuner input, cable or antenna only for an analog tuner.
        /// </summary>
        public void ChangeMode(_ECapDevPhysicalConnectorType inputVideoSrc, bool bIsDigital)
        {
            bool bIsTuner = inputVideoSrc == _ECapDevPhysicalConnectorType.ECDPCT_Tuner;
            RegionStackPanel.Visibility = bIsTuner ? Visibility.Visible : Visibility.Collapsed;
            SignalTypeStackPanel.Visibility = (bIsTuner && !bIsDigital) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
