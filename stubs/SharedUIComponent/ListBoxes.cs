// Stand-in for the host's SharedUIComponent library: its list boxes, with only the members that
// src/ calls. A GroupListBox here is a plain list box: items are its direct children, the group
// settings are kept, and the containers come from GetContainerListBoxItem.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.SharedUI
{
    /// <summary>A list box whose selection can be changed in one batch.</summary>
    public partial class FastSelectListBox : ListBox
    {
        private List<object> _pending;

        public void SelectionChangerBegin()
        {
            _pending = new List<object>();
            foreach (object item in SelectedItems)
            {
                _pending.Add(item);
            }
        }

        public void SelectionChangerSelect(object item)
        {
            if (_pending != null && !_pending.Contains(item))
            {
                _pending.Add(item);
            }
        }

        public void SelectionChangerUnSelect(object item)
        {
            _pending?.Remove(item);
        }

        public void SelectionChangerEnd()
        {
            if (_pending != null)
            {
                SetSelectedItems(_pending);
                _pending = null;
            }
        }
    }

    public partial class GroupListBox : FastSelectListBox
    {
        public bool IsRecycedMode { get; set; }
        public bool EnableCompareGroupKey { get; set; }
        public string GroupProperty { get; set; }

        public IList GLBSelectedItems { get { return SelectedItems; } }

        public virtual DependencyObject GetContainerListBoxItem()
        {
            return new ListBoxItem();
        }

        public DependencyObject ContainerFromItem(object item)
        {
            return ItemContainerGenerator.ContainerFromItem(item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return GetContainerListBoxItem();
        }
    }
}
