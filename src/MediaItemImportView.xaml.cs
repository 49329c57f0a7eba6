/*
 * Code-behind for the import view, giving plugins two layout helpers: one shows or hides the
 * folder tree column and the other the device chooser panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Cyrofen.FensaVik.SharedUI;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using System.Windows.Threading;
namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class MediaItemImportView : UserControl
    {
        public MediaItemImportView()
        {
            InitializeComponent();
        }

        #region UI通用方法

        public void ShowTreeView(bool bShow)
        {
            if (!bShow)
            {
                // A zero width collapses the tree column completely, and star width lets it share
                // the row's space again.
                LayoutRoot.ColumnDefinitions[0].Width = new GridLength(0);

            }
            else
            {
                LayoutRoot.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            }
            ExploreTreeView.IsEnabled = bShow;
        }

        public void ShowChooseDevicePanel(bool bShow, string strTitle)
        {
            PluginTB.Text = strTitle;
            PluginTB.VerticalAlignment = VerticalAlignment.Center;
            // Hidden keeps the panel's layout space, unlike Collapsed, so the surrounding layout
            // does not shift.
            ChooseDevicePanel.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
            ChooseDevicePanel.IsEnabled = bShow;
        }

        #endregion end UI通用方法
    }
}
