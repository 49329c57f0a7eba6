/*
 * Supplies the fixed layout that reverses the other two on several controls: PlayControlPanel and
 * BaseModeGrid are Visible, while CaptureGrid, SettingsContent, PreviewButton, AdditionalModeGrid
 * and LayoutRoot2 are Hidden. The capture-button, settings, volume and full-screen groups report
 * disabled, while the media tray, exit button, device combo box, capture-image button and layout
 * root stay enabled. Like the other layouts, it holds no state and returns constants.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public class PreViewViewModel : ICaptureViewModel
    {
        public MIVisibility BaseModeGridVisibility
        {
            get
            {
                // This is the only shown layout that gives BaseModeGrid and AdditionalModeGrid
                // concrete values; the others return UnDefine for both.
                return MIVisibility.Visible;
            }
        }

        public MIVisibility AdditionalModeGridVisibility
        {
            get
            {
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility SettingsContentVisibility
        {
            get
            {
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility PlayControlPanelVisibility
        {
            get
            {
                return MIVisibility.Visible;
            }
        }

        public MIVisibility CaptureGridVisibility
        {
            get
            {
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility MediaTrayVisibility
        {
            get
            {
                return MIVisibility.Visible;
            }
        }

        public MIVisibility CaptureImageBTVisibility
        {
            get
            {
                // The capture-image button stays Visible and enabled in all three layouts, even
                // here where CaptureButtonPanelEnabled is False.
                return MIVisibility.Visible;
            }
        }

        public MIVisibility PreviewButtonVisibility
        {
            get
            {
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility Direct2DiscPanelVisibility
        {
            get
            {
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility RemainingTimeTBVisibility
        {
            get
            {
                // Left UnDefine, as in every layout shown.
                return MIVisibility.UnDefine;
            }
        }

        public MIVisibility CaptureVideoLightVisibility
        {
            get
            {
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility LayoutRootVisibility
        {
            get
            {
                return MIVisibility.Visible;
            }
        }
        public MIVisibility LayoutRoot2Visibility
        {
            get
            {
                // Hidden while LayoutRootVisibility stays Visible; this is the only layout that
                // hides LayoutRoot2.
                return MIVisibility.Hidden;
            }
        }

        public MIEnabled CaptureImageBTEnabled
        {
            get
            {
                return MIEnabled.True;
            }
        }

        public MIEnabled ExitButtonEnabled
        {
            get
            {
                return MIEnabled.True;
            }
        }

        public MIEnabled DeviceComboBoxEnabled
        {
            get
            {
                return MIEnabled.True;
            }
        }

        public MIEnabled SettingsContentEnabled
        {
            get
            {
                return MIEnabled.False;
            }
        }

        public MIEnabled MediaTrayEnabled
        {
            get
            {
                return MIEnabled.True;
            }
        }

        public MIEnabled CaptureButtonPanelEnabled
        {
            get
            {
                // One of only two enabled states where this layout differs from
                // NoDeviceCaptureViewModel, which keeps it True.
                return MIEnabled.False;
            }
        }

        public MIEnabled VolumeStackPaneEnabled
        {
            get
            {
                return MIEnabled.False;
            }
        }

        public MIEnabled FullScreenStackPanelEnabled
        {
            get
            {
                return MIEnabled.False;
            }
        }

        public MIEnabled LayoutRootEnabled
        {
            get
            {
                // True here, unlike NoDeviceCaptureViewModel; together with
                // CaptureButtonPanelEnabled, this is the whole enabled-state difference between
                // those two layouts.
                return MIEnabled.True;
            }
        }
    }
}
