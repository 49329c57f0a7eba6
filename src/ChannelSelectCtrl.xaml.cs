/*
 * Provides a channel selector that changes its Channel dependency property from plus and minus
 * buttons, Up and Down arrows, or typed digits. Key input is caught at the main window's
 * PreviewKeyDown, so it works wherever focus sits, except inside a TextBox. Typed digits build up
 * in _ChannelBuffer while _KeyCount counts them. Partial entries update Channel silently, and the
 * third digit or Return commits with notification. All changes go through SetChannel, whose
 * _NotifyChannelChange flag decides whether DP_Callback raises ChannelChanged. That flag stays set
 * until the next SetChannel call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for ChannelSelectCtrl.xaml
    /// </summary>
    public partial class ChannelSelectCtrl : UserControl
    {
        /// <summary>
        /// Raised with the new channel number, only while _NotifyChannelChange is true.
        /// </summary>
        public event ChannelChangedEventHandler ChannelChanged;
        public static readonly DependencyProperty ChannelProperty;

        static ChannelSelectCtrl()
        {
            // Registers Channel with a default of 0, and routes every value change to DP_Callback.
            ChannelProperty = DependencyProperty.Register("Channel", typeof(int), typeof(ChannelSelectCtrl), new UIPropertyMetadata(0, new PropertyChangedCallback(DP_Callback)));
        }

        private bool _NotifyChannelChange = true;

        public ChannelSelectCtrl()
        {
            InitializeComponent();
            // The value equals the default, so no change callback fires here.
            Channel = 0;

            // Hooks the application's main window, which must already exist when this control is
            // constructed; RemoveEventHanlder detaches it.
            Application.Current.MainWindow.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
            this.Loaded += new RoutedEventHandler(ChannelSelectCtrl_Loaded);
            PlusBt.PreviewKeyDown += new KeyEventHandler(Bt_PreviewKeyDown);
            MinusBt.PreviewKeyDown += new KeyEventHandler(Bt_PreviewKeyDown);

            PlusBt.Click += new RoutedEventHandler(PlusBt_Click);
            MinusBt.Click += new RoutedEventHandler(MinusBt_Click);
        }

        private void ChannelSelectCtrl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// a dependency property is implemented to enable binding and get the full support of the data binding capabilities of the infrastructure. 
        /// </summary>
        [System.ComponentModel.Category("Cyrofen Category")]
        public int Channel
        {
            get
            {
                return (int)GetValue(ChannelProperty);
            }
            set
            {
                SetValue(ChannelProperty, value);
            }
        }

        /// <summary>
        /// Runs only when Channel actually changes value; it raises ChannelChanged if notification
        /// is on and a subscriber exists.
        /// </summary>
        static private void DP_Callback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ChannelSelectCtrl ctrl = sender as ChannelSelectCtrl;

            switch (e.Property.Name)
            {
                case "Channel":
                    if (ctrl._NotifyChannelChange)
                    {
                        if (ctrl.ChannelChanged != null)
                        {
                            // Clears the digit entry so the next typed number starts fresh.
                            ctrl._ChannelBuffer = ctrl._KeyCount = 0;
                            ctrl.ChannelChanged(ctrl.Channel);
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the flag that DP_Callback reads, then changes Channel.
        /// </summary>
        public void SetChannel(int nChannel, bool bNotifyChannelChange)
        {
            _NotifyChannelChange = bNotifyChannelChange;
            if (Channel != nChannel)
            {
                Channel = nChannel;
            }
            else
            {
                // Assigning an unchanged value never reaches DP_Callback, so the notification is
                // raised here directly.
                if (ChannelChanged != null)
                {
                    if (_NotifyChannelChange)
                    {
                        _ChannelBuffer = _KeyCount = 0;
                        ChannelChanged(Channel);
                    }
                }
            }
        }

        public void ChannelIncrease()
        {
            int nChannel = Channel;
            nChannel++;
            SetChannel(nChannel, true);
        }

        public void ChannelDecrease()
        {
            int nChannel = Channel;
            nChannel--;
            SetChannel(nChannel, true);
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the layout space, and disabling MinusBt also turns
        /// off keyboard handling in MainWindow_PreviewKeyDown.
        /// </summary>
        public void ChangeInputSourceMode(bool bTV)
        {
            if (bTV)
            {
                PlusBt.IsEnabled = MinusBt.IsEnabled = ChannelGrid.IsEnabled = true;
                PlusBt.Visibility = MinusBt.Visibility = ChannelGrid.Visibility = Visibility.Visible;
            }
            else
            {
                PlusBt.IsEnabled = MinusBt.IsEnabled = ChannelGrid.IsEnabled = false;
                PlusBt.Visibility = MinusBt.Visibility = ChannelGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Fresh delegates for the same instance and method compare equal to the subscribed ones,
        /// so these removals detach them and let the main window drop its reference.
        /// </summary>
        public void RemoveEventHanlder()
        {
            Application.Current.MainWindow.PreviewKeyDown -= new KeyEventHandler(MainWindow_PreviewKeyDown);
            this.Loaded -= new RoutedEventHandler(ChannelSelectCtrl_Loaded);
            PlusBt.PreviewKeyDown -= new KeyEventHandler(Bt_PreviewKeyDown);
            MinusBt.PreviewKeyDown -= new KeyEventHandler(Bt_PreviewKeyDown);
            PlusBt.Click -= new RoutedEventHandler(PlusBt_Click);
            MinusBt.Click -= new RoutedEventHandler(MinusBt_Click);
        }
        #region Private Methods

        private void MinusBt_Click(object sender, RoutedEventArgs e)
        {
            ChannelDecrease();
        }
        
        private void PlusBt_Click(object sender, RoutedEventArgs e)
        {
            ChannelIncrease();
        }

        private void Bt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return on a focused button is marked handled, so it only commits typed digits and
            // doesn't also click the button.
            if (e.Source == PlusBt || e.Source == MinusBt)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                }
            }
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.TextBox ||
                !MinusBt.IsEnabled)
                return;

            if (e.Key == Key.Up)
            {
                ChannelIncrease();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Down)
            {
                ChannelDecrease();
                e.Handled = true;
                return;
            }
            else if ((((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9)) ||
                ((e.Key <= Key.D9) && (e.Key >= Key.D0))))
            {
                ++_KeyCount;
                // Key.D0–D9 and Key.NumPad0–9 are each contiguous, with the numpad after the
                // digits. For NumPad3, the offset from D0 exceeds 9, and subtracting the gap gives
                // 3.
                int i = (int)e.Key - (int)Key.D0;
                if (i > 9)
                {
                    i -= ((int)Key.NumPad0 - (int)Key.D0);
                }
                _ChannelBuffer = _ChannelBuffer * 10 + i;
            }
            // After typing 1 and 2, the buffer is 12 and Channel is set silently. Pressing Return
            // then calls SetChannel(12, true), and the unchanged value fires ChannelChanged. A
            // third digit 5 commits 125 with notification instead.
            if (_KeyCount != 0)
            {
                if (_KeyCount != 3)
                {
                    SetChannel(_ChannelBuffer, false);
                }
                if (_KeyCount == 3 || e.Key == Key.Return)
                {
                    SetChannel(_ChannelBuffer, true);
                    if (e.Key == Key.Return)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Digits typed so far and their running value; both reset only when a notification fires.
        /// </summary>
        private int _KeyCount;
        private int _ChannelBuffer;
    }
}
