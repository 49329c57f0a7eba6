/*
 * A text input that removes the characters Windows forbids in file names as the user types. While
 * any were removed, it shows an error popup and marker. The control's Text is bound two-way to the
 * inner text box. Every edit runs the filter and then recomputes IsValid, so both dependency
 * properties follow what the inner box holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Automation;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for ErrorInputTextBox.xaml
    /// </summary>
    public partial class ErrorInputTextBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ErrorInputTextBox));
        /// <summary>
        /// Defaults to false, so a box that has never been edited reads as invalid.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(ErrorInputTextBox), new UIPropertyMetadata(false));
        public ErrorInputTextBox()
        {
            InitializeComponent();
            Binding b = new Binding("Text");
            b.Source = NewEventTextBox;
            b.Mode = BindingMode.TwoWay;
            this.SetBinding(TextProperty, b);
            ErrorInputTB.Text = ResourceLoader.LoadString("IMPORTER_EVENTNAME_ILLEGAL");
            NewEventTextBox.TextChanged += new TextChangedEventHandler(NewEventTextBox_TextChanged);
        }

        [System.ComponentModel.Category("Valvoza Category")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        [System.ComponentModel.Category("Valvoza Category")]
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }
        private bool IsBadChar(char c)
        {
            // These nine are the characters Windows does not allow in file names.
            char[] BadChars = new char[] { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };
            foreach (char BadChar in BadChars)
                if (BadChar == c)
                    return true;
            return false;
        }
        private void NewEventTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
                // Only removed characters that sat before the caret shift it. For example, "a/b|c"
                // with the caret at 5 loses two of them, so the caret moves to 3, the end of
                // "abc".
                int pos = NewEventTextBox.CaretIndex;
                string s = NewEventTextBox.Text;
                char[] source = s.ToCharArray();
                int len = source.Length;

                s = string.Empty;
                int count = 0;
                bool IsContainBadChar = false;

                for (int i = 0; i < len; i++)
                {
                    if (IsBadChar(source[i]))
                    {
                        if (i < pos)
                            count++;
                        IsContainBadChar = true;
                    }
                    else
                        s += source[i].ToString();
                }

                // Assigning Text raises TextChanged again with the cleaned string. The outer call
                // finishes last, so its caret position and popup state are the ones left in place.
                NewEventTextBox.Text = s;
                NewEventTextBox.CaretIndex = pos - count;
                ErrorInputPopup.IsOpen = IsContainBadChar;
                Error.Visibility = (IsContainBadChar ? Visibility.Visible : Visibility.Hidden);
                CheckIsValid();
        }
        private void CheckIsValid()
        {
            string s = NewEventTextBox.Text;
            char[] delimiters = { '.', ' ' };
            // Trailing dots and spaces do not count, so " . ." is invalid while "a." is valid.
            s = s.Trim().TrimEnd(delimiters);
            IsValid = (s.Length > 0);
        }

        /// <summary>
        /// This hides the base Focus rather than overriding it, so it runs only when called through
        /// an ErrorInputTextBox reference.
        /// </summary>
        public new void Focus()
        {
            NewEventTextBox.Focus();
        }
    }
}
