/*
 * Provides two GroupListBox variants and the item container used by the media list. MediaListBox
 * uses multiple selection and MediaListBoxItem containers, while UnSelectedListBox uses plain
 * ListBoxItem containers with recycling and grouping turned off. MediaListBoxItem does its own
 * click handling: a plain click stores its index as the anchor in an attached property on the
 * parent list and toggles the item, and a Shift click only takes focus, after which OnGotFocus
 * selects the range from the anchor. During incremental import, items already imported cannot be
 * selected: OnSelected undoes the selection and swallows the unselected event that follows.
 */
using System.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using Cyrofen.FensaVik.SharedUI;
using Cyrofen.FensaVik.PluginCommon;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class UnSelectedListBox : GroupListBox
    {
        public UnSelectedListBox()
            : base()
        {
            // Container recycling, group-key comparison and the group property are all turned off,
            // so the items show ungrouped.
            IsRecycedMode = false;
            this.EnableCompareGroupKey = false;
            this.GroupProperty = string.Empty;
        }

        public override DependencyObject GetContainerListBoxItem()
        {
            // Plain ListBoxItem containers, so none of the click or range logic of
            // MediaListBoxItem applies here.
            return new ListBoxItem();
        }
    }

    public class MediaListBox : GroupListBox
    {

        public MediaListBox()
            : base()
        {
            this.EnableCompareGroupKey = false;
            // Multiple mode lets many items stay selected; each click is toggled by hand in
            // MediaListBoxItem.
            base.SelectionMode = SelectionMode.Multiple;
        }

        public override DependencyObject GetContainerListBoxItem()
        {
            return new MediaListBoxItem();
        }
    }

    public class MediaListBoxItem : ListBoxItem
    {
        #region LastSelectIndex
        /// <summary>
        /// Attached to the parent ListBox, not to the item, and holds the anchor index of the last
        /// plain click. Its default is 0, so a Shift range made before any click starts at item 0.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LastSelectIndexProperty =
                System.Windows.DependencyProperty.RegisterAttached("LastSelectIndex", typeof(int), typeof(MediaListBoxItem),
                new System.Windows.UIPropertyMetadata(0));

        public static int GetLastSelectIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(LastSelectIndexProperty);
        }
        public static void SetLastSelectIndex(DependencyObject obj, int value)
        {
            obj.SetValue(LastSelectIndexProperty, value);
        }
        #endregion LastSelectIndex

      

        public ListBox ContainerListBox
        {
            get
            {
                // Null while the item is not yet the container of an ItemsControl.
                return ItemsControl.ItemsControlFromItemContainer(this) as ListBox;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (this.IsKeyboardFocused)
                BringIntoView();

            // With Shift held, the selection becomes exactly the range between the anchor and this
            // item. Example: anchor 7 and this item 3 give items 3 to 7. Shift+Tab only moves the
            // focus into the list and keeps the selection.
            if (((Keyboard.IsKeyDown(Key.RightShift)) ||
                (Keyboard.IsKeyDown(Key.LeftShift))) && !Keyboard.IsKeyDown(Key.Tab))
            {
                // The Begin, Select, UnSelect and End batch calls below exist only on
                // FastSelectListBox.
                FastSelectListBox container = ContainerListBox as FastSelectListBox;
                int currentIndex = container.Items.IndexOf(this.DataContext);


                int LastSelectIndex = GetLastSelectIndex(container);
                
                // After the swap currentIndex is the low end and LastSelectIndex the high end,
                // e.g. anchor 2 and this item 5 give the range 2 to 5.
                if (LastSelectIndex < currentIndex)
                {
                    int temp = currentIndex;
                    currentIndex = LastSelectIndex;
                    LastSelectIndex = temp;
                }

                container.SelectionChangerBegin();

                // First drops every selected item outside the range, so the selection matches the
                // range exactly.
                for (int i = 0; i < container.SelectedItems.Count; i++)
                {
                    object item = container.SelectedItems[i];
                    int selecedItemIndex = container.Items.IndexOf(item);
                    if (selecedItemIndex > LastSelectIndex || selecedItemIndex < currentIndex)
                        container.SelectionChangerUnSelect(item);
                }

                for (int i = currentIndex; i <= LastSelectIndex; i++)
                {
                    IImportItem item = container.Items[i] as IImportItem;
                    // Items that are not IImportItem are always selected; imported items are
                    // skipped only during incremental import.
                    if (item == null || !item.HasBeenImported || !IncrementalImportHelper.IsIncrementalImport)
                        container.SelectionChangerSelect(container.Items[i]);
                }

                container.SelectionChangerEnd();
            }
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Marking the right button handled keeps a right click from changing the selection.
            e.Handled = true;
        }
        #region ControlClick
        // i can't route to the item.so i write here.
        // without this ,button will select item too

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;

            // otherwise the ControlClick may don't work.
            // because originalSource is not a child of the the item.
            while (originalSource != null && !(originalSource is ButtonBase))
                originalSource = VisualTreeHelper.GetParent(originalSource) as FrameworkElement;

            if (originalSource is ButtonBase)
                return;

            ListBox ContainerList = ContainerListBox;
            int currentIndex = ContainerList.Items.IndexOf(this.DataContext);


            // A Shift click keeps the anchor as it is, so later Shift clicks all extend from the
            // same item; OnGotFocus builds the range.
            if ((Keyboard.IsKeyDown(Key.RightShift)) ||
                (Keyboard.IsKeyDown(Key.LeftShift)))
            {
                this.Focus();

                e.Handled = true;
                return;
            }


            // A plain click becomes the new anchor and toggles this item without needing Ctrl.
            MediaListBoxItem.SetLastSelectIndex(ContainerList, currentIndex);
            this.IsSelected = !IsSelected;

            this.Focus();
            // Marking the click handled stops the ListBox's own click selection from also acting
            // on it.
            e.Handled = true;
        }
        #endregion ControlClick

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// One-shot flag: cleared when OnSelected refuses an item, so the Unselected event raised
        /// by that refusal is swallowed once.
        /// </summary>
        bool _RaiseUnSelected = true;

        protected override void OnSelected(RoutedEventArgs e)
        {
            if (IncrementalImportHelper.IsIncrementalImport && this.Content is IImportItem)
            {
                IImportItem item = this.Content as IImportItem;
                if (item.HasBeenImported)  //提示item状态为已导入时，用户不能选择该item
                {
                    _RaiseUnSelected = false;
                    // Setting IsSelected to false raises Unselected, which OnUnselected then drops
                    // because of the flag above.
                    this.IsSelected = false;
                    return;
                }
            }

            base.OnSelected(e);
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            if (!_RaiseUnSelected)
            {
                // The flag is reset, so later unselects of this item go through normally.
                _RaiseUnSelected = true;
                return;
            }

            base.OnUnselected(e);
        }
    }
}
