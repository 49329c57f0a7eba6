/*
 * A folder picker. Selecting a tree node turns on the OK and new-folder buttons only for an
 * existing folder that lies outside the Windows directory on a fixed drive, and stores that path
 * in FolderPath. The new-folder button opens an inline panel and locks the tree and control grids
 * until the panel's OK or Cancel runs. OK creates the folder under the selected node, then reloads
 * and expands that node. Enter in the name box runs OK, and Escape cancels the panel or clicks the
 * main Cancel button.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.SharedUI;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for ChooseFolderView.xaml
    /// </summary>
    public partial class ChooseFolderView : UserControl
    {
        public ChooseFolderView()
        {
            InitializeComponent();
            ((TreeView)this.ExploreTreeView).SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(ExploreTreeView_SelectedItemChanged);
            this.NewFolderBt.Click += new RoutedEventHandler(NewFolderBt_Click);
            this.NewFolderCancelBt.Click += new RoutedEventHandler(NewFolderCancelBt_Click);
            this.NewFolderOKBt.Click += new RoutedEventHandler(NewFolderOKBt_Click);
            this.NewFolderTB.PreviewKeyDown += new KeyEventHandler(NewFolderTB_PreviewKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(ChooseFolderView_PreviewKeyDown);
        }
        #region Class members

        /// <summary>
        /// Written only when a selection passes every check, so it keeps the last accepted path
        /// after the selection moves to a rejected folder.
        /// </summary>
        private string _FolderPath = string.Empty;
        
        public string FolderPath 
        {
            get { return _FolderPath; } 
        }

        private void ExploreTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // init
            string szSelectedFullPath = this.ExploreTreeView.SelectedPath;
            bool bEnabled = false;

            if ((null!=szSelectedFullPath) && Directory.Exists(szSelectedFullPath))
            {
                // 不能选择 系统目录 
                string szSystemPath = Environment.GetEnvironmentVariable("Windir");
                // The path is rejected when it starts with the Windows directory, compared
                // case-insensitively. For example, with Windir "C:\Windows", "c:\windows\temp"
                // gives index 0 and is refused.
                if (szSelectedFullPath.ToLower().IndexOf(szSystemPath.ToLower()) != 0) 
                {
                    // The drive is taken from the path's root, for example "D:\" for "D:\Photos".
                    DriveInfo driveInfo = new DriveInfo(Directory.GetDirectoryRoot(szSelectedFullPath));

                    // 不能选择 可移动硬盘
                    if (driveInfo.DriveType == DriveType.Fixed)
                    {
                        // 硬盘类型
						bEnabled = true;            
                        _FolderPath = szSelectedFullPath;
                    }
                }
            }

            // 设置按钮 enable
            this.OKBt.IsEnabled = this.NewFolderBt.IsEnabled = bEnabled;
        }

        /// <summary>
        /// NewFolderGrid.IsEnabled doubles as the "panel open" flag that the Escape handler reads.
        /// </summary>
        private void NewFolderBt_Click(object sender, RoutedEventArgs e)
        {
            this.NewFolderGrid.IsEnabled = true;
            this.NewFolderGrid.Visibility = Visibility.Visible;
            // Clear existing name in those textbox
            this.NewFolderTB.Text = "";
            this.NewFolderTB.Focus();

            // 按newFolder按钮后 暂时停止 其他按钮的响应 
            this.TreeViewGrid.IsEnabled = this.ControlGrid.IsEnabled = false;
        }

        private void NewFolderCancelBt_Click(object sender, RoutedEventArgs e)
        {
            this.NewFolderGrid.IsEnabled = false;
            this.NewFolderGrid.Visibility = Visibility.Collapsed;

            // 恢复 其他按钮的响应 
            this.TreeViewGrid.IsEnabled = this.ControlGrid.IsEnabled = true;
            // Focus goes to Cancel because the text box that held it is now collapsed.
            this.CancelBt.Focus();
        }

        private void NewFolderOKBt_Click(object sender, RoutedEventArgs e)
        {
            // Disabled at once so that Escape no longer reaches the panel while creation runs. It
            // is re-enabled on failure.
            this.NewFolderGrid.IsEnabled = false;
            string szNewFolderPathName = this.NewFolderTB.Text;
            // Remove leading and training space, and training '.'
            szNewFolderPathName = szNewFolderPathName.Trim().TrimEnd(new char[] { '.', ' ' });

            string szSelectedPath = this.ExploreTreeView.SelectedPath;
            // If the trimmed name is empty, this yields the selected folder plus a backslash,
            // which already exists, so nothing is created and the panel simply closes.
            szSelectedPath += @"\" + szNewFolderPathName;
            

            // create folder
            bool bChildCountChanged = false;

            // A name that already exists is not an error: creation is skipped, bChildCountChanged
            // stays false, and the node is only expanded.
            if (!Directory.Exists(szSelectedPath))
            {
                // create new directory.
                try
                {
                    // Set only when the folder was made, so the children are reloaded only after
                    // a real change.
                    bChildCountChanged = Win32API.CreateDirectory(szSelectedPath, IntPtr.Zero);
                }
                catch { }
                // A folder that could not be made keeps the panel open, so the name can be changed.
                if (!bChildCountChanged)
                {
                    this.NewFolderGrid.IsEnabled = true;
                    this.NewFolderTB.Focus();
                    return;
                }
            }

            //// find folder item and expand it.
            DirectoryTreeViewItem item = ((TreeView)this.ExploreTreeView).SelectedItem as DirectoryTreeViewItem;
            // Null when the selected tree item is not a DirectoryTreeViewItem; then the node is
            // neither reloaded nor expanded.
            if (null != item)
            {
                if (bChildCountChanged)
                {
                    try
                    {
                        // Reload failures are swallowed, and the node is still expanded below.
                        item.ReloadChildren();
                    }
                    catch
                    {
                    }
                }
                ((TreeViewItem)item).IsExpanded = true;
            }

            // The panel closes and the grids unlock only after a folder exists at the path.
            this.NewFolderGrid.Visibility = Visibility.Collapsed;
            this.TreeViewGrid.IsEnabled = this.ControlGrid.IsEnabled = true;
            this.OKBt.Focus();
        }

        private void NewFolderTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter typed inside a TextBox counts.
            if ((e.Key == Key.Return) && (e.OriginalSource is TextBox))
            {
                if (this.NewFolderTB.IsValid)
                {
                    // Null arguments are fine because the handler never reads them.
                    this.NewFolderOKBt_Click(null, null);
                }
                // Enter is marked handled even when the name is invalid, so it goes no further.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs as a preview handler at the control level, so Escape is caught before any child
        /// sees it.
        /// </summary>
        private void ChooseFolderView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this.NewFolderGrid.IsEnabled)
                {
                    // Raising the Click event runs the same handlers a real click would.
                    this.NewFolderCancelBt.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
                else
                {
                    this.CancelBt.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
                e.Handled = true;
            }
        }
        #endregion
    }
}
