/*
 * Supplies the fixed capture-screen layout in which every MIEnabled property returns True, so no
 * control group is disabled. Its visibility values are identical to NoDeviceCaptureViewModel's,
 * and the two differ only in four enabled states. The class keeps no fields, so instances are
 * interchangeable and reads never change.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public class NormalViewModel : ICaptureViewModel
    {
        public MIVisibility BaseModeGridVisibility
        {
            get
            {
                // BaseModeGridVisibility and AdditionalModeGridVisibility both return UnDefine
                // here, whereas PreViewViewModel sets them to Visible and Hidden.
                return MIVisibility.UnDefine;
            }
        }

        public MIVisibility AdditionalModeGridVisibility
        {
            get
            {
                return MIVisibility.UnDefine;
            }
        }

        public MIVisibility SettingsContentVisibility
        {
            get
            {
                return MIVisibility.Visible;
            }
        }

        public MIVisibility PlayControlPanelVisibility
        {
            get
            {
                // Hidden here but Visible in PreViewViewModel, which in turn hides the CaptureGrid
                // and PreviewButton that this layout shows.
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility CaptureGridVisibility
        {
            get
            {
                return MIVisibility.Visible;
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
                return MIVisibility.Visible;
            }
        }

        public MIVisibility PreviewButtonVisibility
        {
            get
            {
                return MIVisibility.Visible;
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
                // RemainingTimeTBVisibility returns UnDefine in all three layouts shown.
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
                // LayoutRoot2 is Visible here and in NoDeviceCaptureViewModel but Hidden in
                // PreViewViewModel, while LayoutRootVisibility is Visible in all three.
                return MIVisibility.Visible;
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
                // True only in this layout; NoDeviceCaptureViewModel and PreViewViewModel both
                // return False, even though NoDeviceCaptureViewModel keeps SettingsContent
                // visible.
                return MIEnabled.True;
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
                // CaptureButtonPanelEnabled is False only in PreViewViewModel; this layout and
                // NoDeviceCaptureViewModel return True.
                return MIEnabled.True;
            }
        }

        public MIEnabled VolumeStackPaneEnabled
        {
            get
            {
                // The volume and full-screen panels are enabled only in this layout; both other
                // layouts return False for them.
                return MIEnabled.True;
            }
        }

        public MIEnabled FullScreenStackPanelEnabled
        {
            get
            {
                return MIEnabled.True;
            }
        }

        public MIEnabled LayoutRootEnabled
        {
            get
            {
                return MIEnabled.True;
            }
        }

    }
}
