/*
 * Code-behind for a user control whose only logic switches which capture controls are shown: the
 * media tray with its capture and preview buttons in one mode, or the direct-to-disc panel in the
 * other.
 */
using System.Windows.Controls;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.SharedUI;
using ResourcesLibrary;

namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class CaptureBaseView : UserControl
    {
        public CaptureBaseView()
        {
            InitializeComponent();
        }

        ~CaptureBaseView()
        {

        }

        #region Control Operator
        /// <summary>
        /// This function is called when switch working mode between Tape and Disc.
        /// </summary>
        /// <param name="bEventMode"></param>
        public void ChangeEventDeviceMode(bool bEventMode)
        {
            // In event mode the tray and both buttons are shown, and the direct-to-disc panel is
            // hidden but keeps its layout space.
            if (bEventMode)
            {
                this.MediaTray.Visibility = System.Windows.Visibility.Visible;
                this.Direct2DiscPanel.Visibility = System.Windows.Visibility.Hidden;
                this.CapturePanel.CaptureImageBT.Visibility = this.CapturePanel.PreviewButton.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            else
            {
                this.MediaTray.Visibility = System.Windows.Visibility.Hidden;
                // The capture-image button is collapsed and gives up its layout space, while the
                // preview button is only hidden and still reserves its space.
                this.CapturePanel.CaptureImageBT.Visibility = System.Windows.Visibility.Collapsed;
                this.CapturePanel.PreviewButton.Visibility = System.Windows.Visibility.Hidden;
                this.Direct2DiscPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion
    }
}
