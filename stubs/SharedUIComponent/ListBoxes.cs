// Stand-in for the host's SharedUIComponent library: its list boxes, with only the members that
// src/ calls. A GroupListBox here is a plain list box: items are its direct children, the group
// settings are kept, and the containers come from GetContainerListBoxItem.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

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
        private Size _childSize = Size.Empty;

        public bool IsRecycedMode { get; set; }
        public bool EnableCompareGroupKey { get; set; }
        public string GroupProperty { get; set; }

        public IList GLBSelectedItems { get { return SelectedItems; } }
        public DataTemplate GroupLableTemplate { get; set; }
        public IValueConverter GroupConverter { get; set; }

        /// <summary>The size of every item container.</summary>
        public Size ChildSize
        {
            get { return _childSize; }
            set
            {
                _childSize = value;
                foreach (object item in Items)
                {
                    SizeContainer(ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement);
                }
            }
        }

        public event SelectionChangedEventHandler GroupLBSelectionChanged;

        public void ClearSelectedItems()
        {
            UnselectAll();
        }

        public void SetScrollOffset(double offset)
        {
            ScrollViewer viewer = FindScrollViewer(this);
            viewer?.ScrollToVerticalOffset(offset);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            GroupLBSelectionChanged?.Invoke(this, e);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            SizeContainer(element as FrameworkElement);
        }

        private void SizeContainer(FrameworkElement container)
        {
            if (container != null && !_childSize.IsEmpty)
            {
                container.Width = _childSize.Width;
                container.Height = _childSize.Height;
            }
        }

        private static ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ScrollViewer viewer = child as ScrollViewer ?? FindScrollViewer(child);
                if (viewer != null)
                {
                    return viewer;
                }
            }
            return null;
        }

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
