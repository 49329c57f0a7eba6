/*
 * A two-digit number field with up and down buttons. MaxValue, 59 by default, is the upper bound,
 * and ZeroString, "MM" by default, is the text shown for zero. The buttons step the value and wrap
 * around between 0 and MaxValue. Typed input is limited to digit keys, and every text change is
 * turned into a two-digit value no greater than MaxValue before ValueChanged is raised with the
 * parsed Value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Cyrofen.FensaVik.MediaImporter
{
	/// <summary>
	/// TimeSelectCtrl.xaml 的交互逻辑
	/// </summary>
	public partial class TimeSelectCtrl : UserControl
	{
		/// <summary>
		/// Raised once for each text change, including the ZeroString set on load and text set by
		/// SetValue or the buttons; the correction the text handler makes itself raises no second
		/// event.
		/// </summary>
		public event ValueChangedEventHandler ValueChanged;
		
		/// <summary>
		/// MaxValue bounds clamping and wrap-around; ZeroString is what Loaded and UpdateDataTB
		/// show for zero, and Value reads it as 0.
		/// </summary>
		public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int), typeof(TimeSelectCtrl), new UIPropertyMetadata(59, DP_CallBack));
        public static readonly DependencyProperty ZeroStringProperty = DependencyProperty.Register("ZeroString", typeof(string), typeof(TimeSelectCtrl), new UIPropertyMetadata("MM", DP_CallBack));

        /// <summary>
        /// Set while DataTB_TextChanged rewrites the text itself, so the nested TextChanged returns
        /// without raising ValueChanged and the outer call raises it once.
        /// </summary>
        private bool _IgnoreNotify=false;

        private List<string> _DataList = new List<string>();

		public TimeSelectCtrl()
		{
			this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(TimeSelectCtrl_Loaded);

            this.UpButton.Click += new RoutedEventHandler(UpButton_Click);
            this.DownButton.Click += new RoutedEventHandler(DownButton_Click);

            this.DataTB.KeyDown+=new KeyEventHandler(DataTB_KeyDown);
            this.DataTB.TextChanged += new TextChangedEventHandler(DataTB_TextChanged);
		}

        /// <summary>
        /// Shows ZeroString once on first load; because it equals ZeroString, the text handler
        /// skips normalizing and raises ValueChanged with 0.
        /// </summary>
        private void TimeSelectCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(TimeSelectCtrl_Loaded);

            this.DataTB.Text = this.ZeroString;
        }

		private static void DP_CallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e) // Handle property changed
		{
			string name = e.Property.Name;

			switch (name)
			{
				case "MaxValue":
					break;
				case "ZeroString":
					break;
				default:
					break;
			}
		}

        [Category("Cyrofen Category")]
		public int MaxValue
		{
			get
			{
				return (int)GetValue(MaxValueProperty);
			}

			set
			{
				SetValue(MaxValueProperty, value);
			}
		}


        [Category("Cyrofen Category")]
		public string ZeroString
		{
			get
			{
				return (string)GetValue(ZeroStringProperty);
			}

			set
			{
				SetValue(ZeroStringProperty, value);
			}
		}

        /// <summary>
        /// Reads ZeroString or empty text as 0; other text is parsed as an integer, and text that
        /// fails to parse also gives 0.
        /// </summary>
        public int Value
        {
            get
            {
                if (this.DataTB.Text == this.ZeroString||this.DataTB.Text=="")
                {
                    return 0;
                }
                else
                {
                    try
                    {
                        return int.Parse(this.DataTB.Text);
                    }
                    catch
                    {
                    }
                    return 0;
                }
            }
        }

        /// <summary>
        /// Clamps to the range 0 to MaxValue and pads to two digits. For zero it shows "00", not
        /// ZeroString. Setting the text runs the text handler, which raises ValueChanged.
        /// </summary>
        public void SetValue(int nValue)
        {
            if(nValue>this.MaxValue)
            {
                nValue = this.MaxValue;
            }
            if (nValue < 0)
            {
                nValue = 0;
            }
            this.DataTB.Text = nValue.ToString().PadLeft(2, '0');
        }

        private void SetZeroString()
        {
        }

        /// <summary>
        /// Steps the shown value by one and wraps around. With MaxValue 59: 59 up gives 0 and shows
        /// ZeroString, ZeroString down gives -1 and then 59, and 7 up shows "08".
        /// </summary>
        private void UpdateDataTB(bool bPlus)
        {
            int nValue = 0;
            if (this.DataTB.Text != this.ZeroString && this.DataTB.Text != "")
            {
                try
                {
                    nValue = int.Parse(this.DataTB.Text);
                }
                catch
                { }
            }
            
            if (bPlus)
            {
                nValue++;
            }
            else
            {
                nValue--;
            }

            if (nValue > this.MaxValue)
            {
                nValue = 0;
            }
            if (nValue < 0)
            {
                nValue = this.MaxValue;
            }
            if (nValue == 0)
            {
                this.DataTB.Text = this.ZeroString;
            }
            else
            {
                this.DataTB.Text = nValue.ToString().PadLeft(2, '0');
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateDataTB(true);
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateDataTB(false);
        }

        /// <summary>
        /// Every key except the top-row and keypad digits is marked handled; soureKey holds the
        /// digit only to tell digits apart from other keys.
        /// </summary>
        private void DataTB_KeyDown(object sender, KeyEventArgs e)
        {
            int soureKey = -1;
            if (e.Key >= Key.NumPad0 && e.Key<=Key.NumPad9)
            {
                soureKey = (int)e.Key - (int)Key.NumPad0;
            }
            if(e.Key>=Key.D0&&e.Key<=Key.D9)
            {
                soureKey = (int)e.Key - (int)Key.D0;
            }
            if (soureKey == -1)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns any edit into a valid two-digit value. ZeroString followed by a digit keeps only
        /// that digit ("MM5" becomes "05"). A third digit keeps only the last one ("123" becomes 3,
        /// shown as "03"). Values above MaxValue clamp ("073" becomes "59"), and text that fails to
        /// parse becomes "00".
        /// </summary>
        private void DataTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            string str = this.DataTB.Text;
            if (str != this.ZeroString && str != "")
            {
                int textLength = str.Length;
                int zeroLength = ZeroString.Length;

                if (textLength >= zeroLength)
                {
                    if (str.Substring(0, zeroLength) == ZeroString)
                    {
                        str = str.Substring(zeroLength, 1);
                    }
                }

                int nValue = 0;
                try
                {
                    nValue = int.Parse(str);
                }
                catch
                {
                }

                if (nValue > 99)
                {
                    nValue = nValue % 10;
                }
                if (nValue > this.MaxValue)
                {
                    nValue = this.MaxValue;
                }
                str = nValue.ToString().PadLeft(2, '0');

                if (this.DataTB.Text != str)
                {
                    this._IgnoreNotify = true;
                    this.DataTB.Text = str;
                }
                // The caret is placed after the second character, so the next digit typed is added
                // at the end, where the rules above fold it in.
                this.DataTB.CaretIndex = 2;

                if (this._IgnoreNotify)
                {
                    this._IgnoreNotify = false;
                    return;
                }
            }
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this.Value);
            }
        }
	}
}
