/*
 * Adds rubber-band selection to a ListBox through an attached property. A single left press on the
 * list's empty area, meaning its ScrollViewer or a Panel rather than an item or scrollbar, starts
 * tracking. Moving then draws a SelectRegionAdorner rectangle and uses geometry hit tests to
 * toggle IsSelected on the items it sweeps. Releasing the button clears all state and adorners.
 * Near the edges, the move handler scrolls line by line, and the ScrollChanged handler feeds the
 * scrolled distance back into the rectangle's anchor and shows a ScrollIndicatorAdorner. All state
 * is static, so only one drag is tracked at a time across every list using this helper.
 */
using Cyrofen.FensaVik.SharedUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class ListBoxSelectionHelper_ForImporter : FrameworkElement
    {

        /// <summary>
        /// True from a press on the empty area until release. A press on an item or a scrollbar
        /// clears it.
        /// </summary>
        private static bool _isMouseDown = false;
        /// <summary>
        /// Set once the pointer moves away from the press point while tracking. This flag, not
        /// _isMouseDown, gates the selection work here and in the scroll handler, and only button
        /// release clears it.
        /// </summary>
        private static bool _isdragging = false;
        private static SelectRegionAdorner _adorner = null;
        private static ScrollIndicatorAdorner _diAdorner = null;
        private static AdornerLayer _adornerLayer = null;
        /// <summary>
        /// Items toggled during the current drag, so each is toggled at most once and can be
        /// toggled back if the rectangle leaves it. Cleared on each press that starts tracking.
        /// </summary>
        private static List<ListBoxItem> _selectedItem = new List<ListBoxItem>();
        private static ScrollViewer _currentScrollViewer = null;
        private static ListBox _currentListBox = null;
        private static Direction _scrollDirection = Direction.NoScroll;
        private static SelectionMode _backupSelectionMode;
        private static Point _startPos;
        /// <summary>
        /// Scroll correction added to the press point, built from the negated scroll changes. For
        /// example, scrolling down 16 px makes Y -16, so the anchor moves up along with the
        /// content. Reset on release.
        /// </summary>
        private static Point _offSet = new Point(0, 0);
        /// <summary>
        /// Rectangle from the previous move, used to find the strips the new rectangle has left. A
        /// new Rect() sits at (0,0) with zero size, which is also what release restores.
        /// </summary>
        private static Rect _PrviousSelectedRect = new Rect();
        public static bool GetEnableExtendedSelection(DependencyObject sender)
        {
            return (bool)sender.GetValue(EnableExtendedSelectionProperty);
        }

        public static void SetEnableExtendedSelection(DependencyObject sender, bool value)
        {
            sender.SetValue(EnableExtendedSelectionProperty, value);
        }

        public static readonly DependencyProperty EnableExtendedSelectionProperty =
        DependencyProperty.RegisterAttached("EnableExtendedSelection", typeof(bool), typeof(ListBoxSelectionHelper_ForImporter),
        new PropertyMetadata(new PropertyChangedCallback(OnEnableExtendedSelectionInvalidated)));


        /// <summary>
        /// Accepts only a ListBox and throws ArgumentException for anything else. True subscribes
        /// the three preview mouse handlers and false unsubscribes them. The callback fires only on
        /// an actual value change, so repeated true does not stack handlers.
        /// </summary>
        private static void OnEnableExtendedSelectionInvalidated(
        DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement d = dependencyObject as FrameworkElement;

            if (!(d is ListBox))
            {
                throw new ArgumentException("Element not ListBox");
            }

            ListBox element = d as ListBox;

            if ((bool)e.NewValue)
            {
                ListBoxSelectionHelper_ForImporter.SetEnableExtendedSelection(d, true);

                element.PreviewMouseDown += lvElement_PreviewMouseDown;
                element.PreviewMouseMove += lvElement_PreviewMouseMove;
                element.PreviewMouseUp += lvElement_PreviewMouseUp;
            }
            else
            {
                ListBoxSelectionHelper_ForImporter.SetEnableExtendedSelection(d, false);
                element.PreviewMouseDown -= lvElement_PreviewMouseDown;
                element.PreviewMouseMove -= lvElement_PreviewMouseMove;
                element.PreviewMouseUp -= lvElement_PreviewMouseUp;
            }
        }

        private static void lvElement_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears any rectangle or indicator left from an earlier drag before deciding whether
            // this press starts a new one.
            RemoveAdorner();
            RemoveDirectionIndicatorAdorner();
            // Only a single left click is considered; double clicks and other buttons leave all
            // state unchanged.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 1)
            {
                // A press on a scrollbar belongs to scrolling, not to rubber-band selection.
                ScrollBar sbar = CommonOperation.FindAncestor(typeof(ScrollBar), e.OriginalSource as UIElement) as ScrollBar;
                if (sbar != null)
                {
                    _isMouseDown = false;
                    return;
                }
                ListBox listbox = (sender as ListBox);
                // A press on an item is left to the ListBox's normal click selection.
                ListBoxItem item = CommonOperation.FindAncestor(typeof(ListBoxItem), e.OriginalSource as UIElement) as ListBoxItem;
                if (item != null)
                {
                    _isMouseDown = false;
                    return;
                }
                // Only a press that lands directly on the ScrollViewer or a Panel, the list's
                // empty area, begins tracking and takes mouse capture.
                if (e.OriginalSource is ScrollViewer || e.OriginalSource is Panel)
                {
                    listbox.CaptureMouse();
                    _backupSelectionMode = listbox.SelectionMode;
                    _selectedItem.Clear();
                    _isMouseDown = true;
                    _currentScrollViewer = CommonOperation.FindAncestor(typeof(ScrollViewer), e.OriginalSource as UIElement) as ScrollViewer;

                    if (_currentScrollViewer != null)
                    {
                        // Unsubscribed on release. While subscribed, it lets scrolling during the
                        // drag shift the rectangle's anchor.
                        _currentScrollViewer.ScrollChanged += new ScrollChangedEventHandler(_currentScrollViewer_ScrollChanged);
                    }
                }

                // Recorded in list-box coordinates for every single left press not on a scrollbar
                // or item, including sources that did not start tracking.
                _startPos = e.MouseDevice.GetPosition(listbox);
            }
        }

        private static void lvElement_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // If the button is already up, for example released outside the control, tracking
            // stops. A drag already under way still runs until the up handler clears _isdragging.
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                _isMouseDown = false;
            }

            Point mousePos = e.MouseDevice.GetPosition(sender as UIElement);
            if (_isMouseDown && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // A move event at the exact press point does not count as a drag.
                if (_startPos != mousePos)
                {
                    _isdragging = true;
                }
                else
                {
                    return;
                }
            }

            ListBox listBox = sender as ListBox;
            // Updated on every move, even without a drag, because adorner creation and removal
            // look up the layer through it.
            _currentListBox = listBox;

            double maxHeight = listBox.RenderSize.Height;
            double maxWidth = listBox.RenderSize.Width;

            if (_isdragging)
            {
                listBox.CaptureMouse();
                _backupSelectionMode = listBox.SelectionMode;
                Point controlStartPos = (Point)VisualTreeHelper.GetOffset(listBox);

                // Clamps the pointer to the list's bounds. For example, (-20, 300) in a 400×250
                // list becomes (0, 250).
                if (mousePos.X < 0)
                    mousePos.X = 0;
                if (mousePos.Y < 0)
                    mousePos.Y = 0;

                if (mousePos.X > listBox.RenderSize.Width)
                    mousePos.X = listBox.RenderSize.Width;

                if (mousePos.Y > listBox.RenderSize.Height)
                    mousePos.Y = listBox.RenderSize.Height;

                Rect releasedHorizontalStrip = new Rect(new Size(0, 0));
                Rect releasedVerticalStrip = new Rect(new Size(0, 0));

                Point pt = new Point(_startPos.X + _offSet.X, _startPos.Y + _offSet.Y);
                // Rect built from two points normalizes itself, so dragging up or left still gives
                // a positive size.
                Rect currentSelectedRect = new Rect(pt, mousePos);

                // If the new rectangle still contains the previous one, no item was uncovered.
                // Otherwise, at most one horizontal strip (bottom wins if top and bottom both
                // shrank) and one vertical strip (right wins over left) are cut from the previous
                // rectangle. For example, previous (0,0)-(100,100) and current (0,0)-(100,60) give
                // a horizontal strip over X 0–100, Y 60–100. The vertical points stay at (0,0), so
                // that strip has zero size and is skipped.
                if (!(currentSelectedRect.Top <= _PrviousSelectedRect.Top && currentSelectedRect.Left <= _PrviousSelectedRect.Left && currentSelectedRect.Bottom >= _PrviousSelectedRect.Bottom && currentSelectedRect.Right >= _PrviousSelectedRect.Right))
                {
                    Point point_TL = new Point();
                    Point point_BR = new Point();
                    Point point_TL2 = new Point();
                    Point point_BR2 = new Point();

                    if (currentSelectedRect.Top > _PrviousSelectedRect.Top)
                    {
                        point_TL.X = _PrviousSelectedRect.Left;
                        point_TL.Y = _PrviousSelectedRect.Top;
                        point_BR.X = _PrviousSelectedRect.Right;
                        point_BR.Y = currentSelectedRect.Top;
                    }

                    if (currentSelectedRect.Bottom < _PrviousSelectedRect.Bottom)
                    {
                        point_TL.X = _PrviousSelectedRect.Left;
                        point_TL.Y = currentSelectedRect.Bottom;
                        point_BR.X = _PrviousSelectedRect.Right;
                        point_BR.Y = _PrviousSelectedRect.Bottom;
                    }

                    if (currentSelectedRect.Left > _PrviousSelectedRect.Left)
                    {
                        point_TL2.X = _PrviousSelectedRect.Left;
                        point_TL2.Y = _PrviousSelectedRect.Top;
                        point_BR2.X = currentSelectedRect.Left;
                        point_BR2.Y = _PrviousSelectedRect.Bottom;
                    }

                    if (currentSelectedRect.Right < _PrviousSelectedRect.Right)
                    {
                        point_TL2.X = currentSelectedRect.Right;
                        point_TL2.Y = _PrviousSelectedRect.Top;
                        point_BR2.X = _PrviousSelectedRect.Right;
                        point_BR2.Y = _PrviousSelectedRect.Bottom;
                    }
                    releasedHorizontalStrip = new Rect(point_TL, point_BR);

                    releasedVerticalStrip = new Rect(point_TL2, point_BR2);
                }
                _PrviousSelectedRect = currentSelectedRect;
                if (_adorner == null)
                {
                    createAdorner(listBox);
                }
                // The drawn rectangle is clamped to the list, because the scroll-shifted anchor
                // can lie outside it. For example, an anchor at Y -40 is drawn from top 0.
                double top = 0;
                double left = 0;
                double bottom = 0;
                double right = 0;
                if (currentSelectedRect.Top > 0)
                {
                    top = currentSelectedRect.Top;
                }
                if (currentSelectedRect.Left > 0)
                {
                    left = currentSelectedRect.Left;
                }

                if (currentSelectedRect.Right > listBox.RenderSize.Width)
                {
                    right = listBox.RenderSize.Width;
                }
                else
                    right = currentSelectedRect.Right;

                if (currentSelectedRect.Bottom > listBox.RenderSize.Height)
                {
                    bottom = listBox.RenderSize.Height;
                }
                else
                    bottom = currentSelectedRect.Bottom;

                Rect draggleRect = new Rect(left, top, right - left, bottom - top);
                _adorner.PosRect = draggleRect;

                // Scrolling one line here raises ScrollChanged, which moves the anchor and places
                // the indicator. Once the scroll limit in that direction is reached, the indicator
                // is removed.
                _scrollDirection = GetDirection(mousePos);
                switch (_scrollDirection)
                {
                    case Direction.Up:
                        _currentScrollViewer.LineUp();
                        if (_currentScrollViewer.VerticalOffset == 0)
                        {
                            RemoveDirectionIndicatorAdorner();
                        }
                        break;
                    case Direction.Down:
                        _currentScrollViewer.LineDown();
                        if (_currentScrollViewer.VerticalOffset >= _currentScrollViewer.ScrollableHeight)
                        {
                            RemoveDirectionIndicatorAdorner();
                        }
                        break;
                    case Direction.Left:
                        _currentScrollViewer.LineLeft();
                        if (_currentScrollViewer.HorizontalOffset == 0)
                        {
                            RemoveDirectionIndicatorAdorner();
                        }
                        break;
                    case Direction.Right:
                        _currentScrollViewer.LineRight();
                        if (_currentScrollViewer.HorizontalOffset >= _currentScrollViewer.ScrollableWidth)
                        {
                            RemoveDirectionIndicatorAdorner();
                        }
                        break;
                    case Direction.NoScroll:
                        RemoveDirectionIndicatorAdorner();
                        break;
                    default:
                        break;
                }
                // Strips need both a nonzero width and height. The unselect filter toggles back
                // only items toggled in this drag and forgets them. This runs before the select
                // pass over the current rectangle.
                if ((releasedHorizontalStrip.Width != 0) && (releasedHorizontalStrip.Height != 0))
                {
                    VisualTreeHelper.HitTest(listBox, new HitTestFilterCallback(UnselectHitTestFilterFunc), new HitTestResultCallback(SelectResultCallback), new GeometryHitTestParameters(new RectangleGeometry(releasedHorizontalStrip)));
                }
                if ((releasedVerticalStrip.Width != 0) && (releasedVerticalStrip.Height != 0))
                {
                    VisualTreeHelper.HitTest(listBox, new HitTestFilterCallback(UnselectHitTestFilterFunc), new HitTestResultCallback(SelectResultCallback), new GeometryHitTestParameters(new RectangleGeometry(releasedVerticalStrip)));
                }

                // The select filter does the work during the hit-test walk, toggling each item the
                // unclamped current rectangle touches that was not yet toggled in this drag. An
                // item already selected before the drag is therefore deselected when swept.
                VisualTreeHelper.HitTest(listBox, new HitTestFilterCallback(SelectHitTestFilterFunc), new HitTestResultCallback(SelectResultCallback), new GeometryHitTestParameters(new RectangleGeometry(currentSelectedRect)));
                listBox.Focus();
            }
        }

        static void _currentScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scroll changes outside a drag, such as wheel or scrollbar use, leave the offset
            // alone.
            if (!_isdragging)
                return;

            // Creates the indicator only when none exists.
            if (_diAdorner == null)
            {
                createDirectionIndicatorAdorner(_currentListBox);
            }
            switch (_scrollDirection)
            {
                case Direction.Up:
                    // Subtracting the change keeps the anchor on the same content. For example, a
                    // LineDown of 16 px gives VerticalChange 16, so the offset goes down by 16.
                    _offSet.Y -= e.VerticalChange;
                    _diAdorner.Left = _currentListBox.RenderSize.Width / 2;
                    _diAdorner.Top = 50;
                    break;
                case Direction.Down:
                    _offSet.Y -= e.VerticalChange;
                    _diAdorner.Left = (_currentListBox.RenderSize.Width - 200) / 2;
                    _diAdorner.Top = _currentListBox.RenderSize.Height - 50;
                    break;
                case Direction.Left:
                    _offSet.X -= e.HorizontalChange;
                    _diAdorner.Left = 65;
                    _diAdorner.Top = _currentListBox.RenderSize.Height / 2 - 50;
                    break;
                case Direction.Right:
                    _offSet.X -= e.HorizontalChange;
                    _diAdorner.Left = _currentListBox.RenderSize.Width - 65;
                    _diAdorner.Top = _currentListBox.RenderSize.Height / 2 + 50;
                    break;
                case Direction.NoScroll:
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Vertical scrolling takes priority. If the vertical scrollbar is Auto or Visible, the
        /// edge zones are 50 px bands at the top and bottom, and horizontal scrolling is never
        /// considered. Only otherwise are 10 px bands at the left and right used. Bottom is tested
        /// before top, so in a list under 100 px tall a point inside both bands scrolls down. For
        /// example, with height 300, Y 260 gives Down.
        /// </summary>
        static Direction GetDirection(Point pos)
        {
            double endHeight = _currentListBox.RenderSize.Height;
            double endWidth = _currentListBox.RenderSize.Width;

            if (_currentScrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Auto ||
               _currentScrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
            {
                if (endHeight - pos.Y <= 50)
                {
                    return Direction.Down;
                }
                if (pos.Y <= 50)
                {
                    return Direction.Up;
                }
            }
            else if (_currentScrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto ||
                     _currentScrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible)
            {
                if (endWidth - pos.X <= 10)
                {
                    return Direction.Right;
                }
                if (pos.X <= 10)
                {
                    return Direction.Left;
                }
            }
            else
            {
                return Direction.NoScroll;
            }

            return Direction.NoScroll;
        }

        /// <summary>
        /// Ends any drag. It resets flags, offset and previous rectangle, unsubscribes
        /// ScrollChanged, and removes both adorners before releasing capture.
        /// </summary>
        private static void lvElement_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = false;
            _isdragging = false;
            _offSet.X = 0;
            _offSet.Y = 0;
            _PrviousSelectedRect = new Rect();

            if (_currentScrollViewer != null)
            {
                _currentScrollViewer.ScrollChanged -= new ScrollChangedEventHandler(_currentScrollViewer_ScrollChanged);
            }

            RemoveAdorner();
            RemoveDirectionIndicatorAdorner();
            var lb = (sender as ListBox);
            // The capture taken on press and while dragging ends with the button.
            lb.ReleaseMouseCapture();
            if (_isdragging)
            {
                lb.Focus();
            }
        }


        /// <summary>
        /// Returns Continue so the walk visits every hit. The selection work is done in the filter
        /// callbacks.
        /// </summary>
        public static HitTestResultBehavior SelectResultCallback(HitTestResult result)
        {
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Toggles rather than sets IsSelected. Skipping the item's children keeps its inner
        /// visuals from reaching the same item again in this walk.
        /// </summary>
        public static HitTestFilterBehavior SelectHitTestFilterFunc(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget is ListBoxItem)
            {
                ListBoxItem tempItem = potentialHitTestTarget as ListBoxItem;
                bool isexit = _selectedItem.Contains(tempItem);
                if (!isexit)
                {
                    tempItem.IsSelected = !tempItem.IsSelected;
                    Trace.WriteLine("NotInSelectedItem ," + tempItem.IsSelected.ToString());
                    _selectedItem.Add(tempItem);

                }
                return HitTestFilterBehavior.ContinueSkipChildren;
            }
            else
                return HitTestFilterBehavior.Continue;
        }

        /// <summary>
        /// Inverse of the select filter: it toggles back and removes only items recorded in this
        /// drag, ignoring all other items.
        /// </summary>
        public static HitTestFilterBehavior UnselectHitTestFilterFunc(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget is ListBoxItem)
            {
                ListBoxItem tempItem = potentialHitTestTarget as ListBoxItem;
                bool isexit = _selectedItem.Contains(tempItem);
                if (isexit)
                {
                    tempItem.IsSelected = !tempItem.IsSelected;
                    _selectedItem.Remove(tempItem);
                }
                return HitTestFilterBehavior.ContinueSkipChildren;
            }
            else
                return HitTestFilterBehavior.Continue;

        }

        static void RemoveAdorner()
        {
            if (_adorner != null)
            {
                // Uses the layer of the list stored on the last move, the same lookup the creation
                // methods use.
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_currentListBox);
                adornerLayer.Remove(_adorner);
                _adorner = null;
            }
        }

        /// <summary>
        /// The adorner layer is that of the list being dragged, the same one the removal uses.
        /// </summary>
        static void createAdorner(UIElement adornedElt)
        {
            _adornerLayer = AdornerLayer.GetAdornerLayer(_currentListBox);
            _adorner = new SelectRegionAdorner(adornedElt);
            _adornerLayer.Add(_adorner);
        }

        /// <summary>
        /// Keeps an existing indicator that already points the current way, and otherwise replaces
        /// it.
        /// </summary>
        static void createDirectionIndicatorAdorner(UIElement adornedElt)
        {
            _adornerLayer = AdornerLayer.GetAdornerLayer(_currentListBox);
            if (_diAdorner != null)
            {
                if (_diAdorner.IndicatorDirection == _scrollDirection)
                    return;
                else
                {
                    RemoveDirectionIndicatorAdorner();
                }
            }

            _diAdorner = new ScrollIndicatorAdorner(adornedElt);
            _adornerLayer.Add(_diAdorner);
            // The direction is assigned after the adorner is added to the layer.
            _diAdorner.IndicatorDirection = _scrollDirection;
        }

        static void RemoveDirectionIndicatorAdorner()
        {
            if (_diAdorner != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_currentListBox);
                adornerLayer.Remove(_diAdorner);
                // Cleared so the next scroll change during a drag creates a fresh indicator.
                _diAdorner = null;
            }
        }
    }
}
