// Stand-in for the host's SharedUIComponent library: the folder tree, with only the members that
// src/ calls. It lists the drives and, as a node opens, its sub-folders, read with System.IO.
using System;
using System.IO;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.SharedUI
{
    public partial class DirectoryTreeView : TreeView
    {
        public DirectoryTreeView()
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                Items.Add(new DirectoryTreeViewItem(drive.RootDirectory.FullName, drive.Name));
            }
        }

        public string DefaultFolder { get; set; }

        /// <summary>The full path of the selected folder, or null.</summary>
        public string SelectedPath
        {
            get
            {
                DirectoryTreeViewItem item = SelectedItem as DirectoryTreeViewItem;
                return item == null ? null : item.Path;
            }
        }

        /// <summary>The real tree watches the shell for folder changes; there is nothing to stop here.</summary>
        public void RemoveShellChange() { }
    }

    public class DirectoryTreeViewItem : TreeViewItem
    {
        private bool _loaded;

        public DirectoryTreeViewItem(string path, string header)
        {
            Path = path;
            Header = header;
            Items.Add(new TreeViewItem());
            Expanded += (s, e) => { if (!_loaded) { ReloadChildren(); } };
        }

        public string Path { get; private set; }

        public void ReloadChildren()
        {
            _loaded = true;
            Items.Clear();
            try
            {
                foreach (string dir in Directory.GetDirectories(Path))
                {
                    Items.Add(new DirectoryTreeViewItem(dir, System.IO.Path.GetFileName(dir)));
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
