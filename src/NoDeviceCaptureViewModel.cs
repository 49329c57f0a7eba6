/*
 * Supplies a fixed capture-screen layout whose visibility values match NormalViewModel property
 * for property. SettingsContentEnabled, VolumeStackPaneEnabled, FullScreenStackPanelEnabled and
 * LayoutRootEnabled return False here instead of True. The class holds no state, so one instance
 * can be shared and every read gives the same answer.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public class NoDeviceCaptureViewModel : ICaptureViewModel
    {
        public MIVisibility BaseModeGridVisibility
        {
            get
            {
                // This getter, AdditionalModeGridVisibility and RemainingTimeTBVisibility all
                // return UnDefine here, giving these three controls no concrete Visible or Hidden
                // value.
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
                // Visible here while SettingsContentEnabled returns False; NormalViewModel pairs
                // Visible with True.
                return MIVisibility.Visible;
            }
        }

        public MIVisibility PlayControlPanelVisibility
        {
            get
            {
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
                // Hidden in all three layouts shown; none of them returns Collapsed for any
                // property.
                return MIVisibility.Hidden;
            }
        }

        public MIVisibility RemainingTimeTBVisibility
        {
            get
            {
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
                return MIVisibility.Visible;
            }
        }

        public MIEnabled CaptureImageBTEnabled
        {
            get
            {
                // The capture-image button, exit button and device combo box report True even
                // though LayoutRootEnabled below reports False; how the two values combine is left
                // to whatever reads them.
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
                return MIEnabled.True;
            }
        }

        public MIEnabled VolumeStackPaneEnabled
        {
            get
            {
                // False here and in PreViewViewModel, True only in NormalViewModel.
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
                // False here but True in both NormalViewModel and PreViewViewModel, so this is the
                // only layout of the three that reports the root disabled.
                return MIEnabled.False;
            }
        }
    }
}
