/*
 * Implements a horizontal seek bar whose thumb sits at a left margin proportional to Value over
 * Maximum across the track's width. Clicking the track moves the thumb at once and raises
 * UpdateNotify if the value changed. Dragging the thumb updates Value silently, while a 50 ms
 * timer raises UpdateNotify each time the drag pauses, and releasing the button raises it once
 * more. SetValue and resizing go the other way, from Value to thumb position, and raise nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Input;

namespace Cyrofen.FensaVik.MediaImporter  
{
    /// <summary>
    /// Interaction logic for SeekSlider.xaml
    /// </summary>
    public partial class SeekSlider : UserControl
    {
        public static readonly DependencyProperty ValueProperty = null;
        public static readonly DependencyProperty MaximumProperty = null;
        public static readonly DependencyProperty MinimumProperty = null;
        /// <summary>
        /// Registered with direct routing, so it is raised only on this control and reaches
        /// handlers attached to it, not to its ancestors.
        /// </summary>
        public static readonly RoutedEvent UpdateNotityEvent;
        public event UpdateNotityEventHandler UpdateNotify
        {
            add { AddHandler(UpdateNotityEvent, value); }
            remove { RemoveHandler(UpdateNotityEvent, value); }
        }
        static SeekSlider()
        {

            // All three are ulong, so no negative value can be stored; Maximum defaults to 10.
            ValueProperty = DependencyProperty.Register("Value", typeof(ulong), typeof(SeekSlider), new UIPropertyMetadata((ulong)0));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(ulong), typeof(SeekSlider), new UIPropertyMetadata((ulong)10));
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(ulong), typeof(SeekSlider), new UIPropertyMetadata((ulong)0));

            // Register a routed event with the Direct routing strategy.
            UpdateNotityEvent = EventManager.RegisterRoutedEvent("UpdateNotify", RoutingStrategy.Direct,
                typeof(UpdateNotityEventHandler), typeof(SeekSlider));
        }

        /// <summary>
        /// Runs only between a thumb press and its release, sampling Value to find pauses in the
        /// drag.
        /// </summary>
        private DispatcherTimer _UpdatePosTimer = new DispatcherTimer();

        public SeekSlider()
        {
            InitializeComponent();
            _UpdatePosTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _UpdatePosTimer.Tick += _UpdatePosTimer_Tick;
            this.ValueBorder.Cursor = Cursors.Hand;
            this.ValueSlider.Cursor = Cursors.Hand;
            this.ValueSlider.MouseLeftButtonDown += ValueSlider_MouseLeftButtonDown;
            this.ValueBorder.MouseLeftButtonDown += ValueBorder_MouseLeftButtonDown;
        }

        [System.ComponentModel.Category("Cyrofen Category")]
        public ulong Value
        {
            get
            {
                return (ulong)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        [System.ComponentModel.Category("Cyrofen Category")]
        public ulong Maximum
        {
            get
            {
                return (ulong)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }
        [System.ComponentModel.Category("Cyrofen Category")]
        public ulong Minimum
        {
            get
            {
                return (ulong)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }
        /// <summary>
        /// Positions the thumb for a value given by code and raises no UpdateNotify; for example,
        /// value 5 on a 200-pixel track with Maximum 10 gives a margin of 100. If the track or
        /// thumb element is null, it returns without storing the value.
        /// </summary>
        public void SetValue(ulong value)
        {
            if (ValueBorder == null || ValueSlider == null)
                return;
            double width = ValueBorder.ActualWidth;           
            double  margin = (value * width) / Maximum ;
            Value = value;
            // A zero Maximum makes the division NaN (for value 0) or infinity, so the thumb is put
            // at the start.
            if ((double.IsNaN(margin) || double.IsInfinity(margin)))
                margin = 0;
            ValueSlider.Margin = new Thickness(margin, 0, 0, 0);
        }

        private ulong _PreviousPos;
        private bool _PauseNotified;
        /// <summary>
        /// Mouse capture keeps move and button-up events coming to the thumb even when the pointer
        /// leaves it; the handlers are added here and removed on release, and any left from a drag
        /// that lost the capture are removed first, so they are never attached twice.
        /// </summary>
        void ValueSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _PreviousPos = this.Value;
            _PauseNotified = false;
            ValueSlider.CaptureMouse();
            _UpdatePosTimer.Start();
            ValueSlider.MouseMove -= ValueSlider_MouseMove;
            ValueSlider.MouseLeftButtonUp -= ValueSlider_MouseLeftButtonUp;
            ValueSlider.MouseMove += new MouseEventHandler(ValueSlider_MouseMove);
            ValueSlider.MouseLeftButtonUp += new MouseButtonEventHandler(ValueSlider_MouseLeftButtonUp);
        }
        void ValueSlider_MouseMove(object sender, MouseEventArgs e)
        {           
            // Dragging passes false, so Value follows the pointer without raising UpdateNotify;
            // the timer and the button release do the reporting.
            SetSliderPos(e.GetPosition(ValueBorder), false);            
        }
        private void _UpdatePosTimer_Tick(object sender, EventArgs e)
        {
            // A value unchanged over one tick means the drag has paused, so listeners are told the
            // current position, once for each pause.
            if (_PreviousPos == this.Value && !_PauseNotified)
                SendNotify();
            // If Value stays 40 for three ticks, the first tick notifies and sets this flag, and
            // the next two do nothing; a change to 41 clears it, so the next still tick notifies
            // again.
            _PauseNotified = _PreviousPos == this.Value;
            _PreviousPos = this.Value;
        }
        void ValueSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release always reports, with OldValue and NewValue both set to the current Value,
            // even if a pause has already reported it.
            SendNotify();
            ValueSlider.ReleaseMouseCapture();            
            _UpdatePosTimer.Stop();
            ValueSlider.MouseMove -= ValueSlider_MouseMove;
            ValueSlider.MouseLeftButtonUp -= ValueSlider_MouseLeftButtonUp;            
        }

        private void ValueBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {          
            // A click on the track jumps the thumb there and reports the change with its old and
            // new values.
            SetSliderPos(e.GetPosition(ValueBorder));
        }

        private void SendNotify()
        {
            UpdateNotifyEventArgs updateNotify = new UpdateNotifyEventArgs(this.Value, this.Value);
            updateNotify.RoutedEvent = UpdateNotityEvent;
            RaiseEvent(updateNotify); 
        }
        private void SetSliderPos(Point ptMouse)
        {
            SetSliderPos(ptMouse, true);
        }
        private void SetSliderPos(Point ptMouse, bool bSendEvent)
        {
            

            // The pointer X is clamped to the track, because capture keeps move events coming
            // while the pointer is left or right of it.
            if (ptMouse.X < 0)
                ptMouse.X = 0;
            if (ptMouse.X > ValueBorder.ActualWidth)
                ptMouse.X = ValueBorder.ActualWidth;
            ValueSlider.Margin = new Thickness(ptMouse.X, 0, 0, 0);
            double width = ValueBorder.ActualWidth;
            double margin = ValueSlider.Margin.Left;
            // On a 200-pixel track with Maximum 10, X 73 gives 3.65 and Value 4; Math.Round rounds
            // halves to even, so X 50 gives 2.5 and Value 2.
            ulong newValue = (ulong)Math.Round(margin * Maximum / width);
            if (!bSendEvent)
            {
                this.Value = newValue;
                return;
            }
            // The event fires only for a real change, and Value is updated between building the
            // args and raising them, so OldValue holds the earlier value.
            if (newValue != this.Value)
            {
                UpdateNotifyEventArgs updateNotify = new UpdateNotifyEventArgs(this.Value, newValue);
                this.Value = newValue;
                updateNotify.RoutedEvent = UpdateNotityEvent;
                RaiseEvent(updateNotify); 
            }            
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (ValueBorder == null || ValueSlider == null)
                return;

            double width = ValueBorder.ActualWidth;
            // Recomputes the margin from Value so the thumb keeps its proportional place when the
            // track width changes.
            double margin = (Value * width) / Maximum;
            if ((double.IsNaN(margin) || double.IsInfinity(margin)))
                margin = 0;
            ValueSlider.Margin = new Thickness(margin, 0, 0, 0);
        }
    }
    public class UpdateNotifyEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Holds the value before and after a change; SendNotify passes the same value for both.
        /// </summary>
        public UpdateNotifyEventArgs(ulong oldValue, ulong newValue)
            : base()
        {
            OldValue =oldValue;
            NewValue = newValue;
        }
        public ulong OldValue { get; set; }
        public ulong NewValue { get; set; }
    }
}
