/*
 * Describes a capture screen's layout as data: each ICaptureViewModel property names one control
 * and returns an MIVisibility or MIEnabled value. The implementations shown keep no state and
 * return a constant from every getter, so a caller switches a whole layout by choosing a different
 * instance rather than by setting properties.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum DVImportMode
    {
        Event,
        Device
    }

    public enum MIVisibility
    {
        Visible,        // set the control visible
        Hidden,         // set the control hidden
        Collapsed,      // set the control hidden but not take space.
        /// <summary>
        /// Several getters in the implementations shown return this value, so any reader of these
        /// properties must handle it as well as the three concrete states.
        /// </summary>
        UnDefine
    }

    public enum MIEnabled
    {
        True, // set the control enabled
        False, // set the control disabled
        UnDefine

    }

    public interface ICaptureViewModel
    {
        MIVisibility BaseModeGridVisibility { get; }
        MIVisibility AdditionalModeGridVisibility { get; }
        MIVisibility SettingsContentVisibility { get; }
        MIVisibility PlayControlPanelVisibility { get; }
        MIVisibility CaptureGridVisibility { get; }
        MIVisibility MediaTrayVisibility { get; }
        MIVisibility CaptureImageBTVisibility { get; }
        MIVisibility PreviewButtonVisibility { get; }
        MIVisibility Direct2DiscPanelVisibility { get; }
        MIVisibility RemainingTimeTBVisibility { get; }
        MIVisibility CaptureVideoLightVisibility { get; }
        MIVisibility LayoutRootVisibility { get; }
        MIVisibility LayoutRoot2Visibility { get; }


        MIEnabled CaptureImageBTEnabled { get; }
        MIEnabled ExitButtonEnabled { get; }
        MIEnabled DeviceComboBoxEnabled { get; }
        MIEnabled SettingsContentEnabled { get; }
        MIEnabled MediaTrayEnabled { get; }
        MIEnabled CaptureButtonPanelEnabled { get; }
        MIEnabled VolumeStackPaneEnabled { get; }
        MIEnabled FullScreenStackPanelEnabled { get; }
        MIEnabled LayoutRootEnabled { get; }

    }
}
