// Stand-in for the host's SharedUIComponent library: the parts of the group list box that the file
// importers call. The list box here is plain (no group headers, no inner list boxes): a group is
// the items that share the value of GroupProperty, in the order the values first appear.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using Cyrofen.FensaVik.PluginCommon;

namespace Cyrofen.FensaVik.SharedUI
{
    /// <summary>The list box of one group in the host's group list box.</summary>
    public class InnerListBox : ListBox
    {
    }

    /// <summary>What a group header shows: the items of the group.</summary>
    public class GLBLabelContent
    {
        public IList List { get; set; }
    }

    public partial class GroupListBox
    {
        public int GroupCount
        {
            get { return GetGroupKeys().Count; }
        }

        /// <summary>The inner list box of a group; there are none in the plain list box.</summary>
        public InnerListBox GetInnerListBox(int index)
        {
            return null;
        }

        public void SelectedGroupDatas(int index)
        {
            SelectGroup(index, true);
        }

        public void ClearSelectedGroupDatas(int index)
        {
            SelectGroup(index, false);
        }

        /// <summary>Unselects the items that were imported before.</summary>
        public void RemoveOldSelectedItems()
        {
            List<object> selected = new List<object>();
            foreach (object item in SelectedItems)
            {
                selected.Add(item);
            }
            foreach (object item in selected)
            {
                IImportItem importItem = item as IImportItem;
                if (importItem != null && importItem.HasBeenImported)
                {
                    SelectedItems.Remove(item);
                }
            }
        }

        private List<object> GetGroupKeys()
        {
            List<object> keys = new List<object>();
            if (!string.IsNullOrEmpty(GroupProperty))
            {
                foreach (object item in Items)
                {
                    object key = GetGroupKey(item);
                    if (!keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                }
            }
            return keys;
        }

        private object GetGroupKey(object item)
        {
            PropertyInfo property = item == null ? null : item.GetType().GetProperty(GroupProperty);
            return property == null ? null : property.GetValue(item);
        }

        private void SelectGroup(int index, bool bSelect)
        {
            List<object> keys = GetGroupKeys();
            if (index < 0 || index >= keys.Count)
            {
                return;
            }
            foreach (object item in Items)
            {
                if (Equals(GetGroupKey(item), keys[index]))
                {
                    if (!bSelect)
                        SelectedItems.Remove(item);
                    else if (!SelectedItems.Contains(item))
                        SelectedItems.Add(item);
                }
            }
        }
    }
}
