/*
 * User control for choosing where imported items go: into an event named in an editable combo box,
 * or to an output device. The Mode flags decide which parts (device radios, date-based
 * auto-create, folder choice) are shown, and PresentMode's Display flag swaps the inputs for a
 * one-line summary; both dependency properties reach their handlers through DP_Callback. Radio and
 * checkbox events run CheckUIStatus, which enables the controls for the chosen target. On Loaded
 * the combo's template text box is found, and after that every edit is stripped of characters not
 * allowed in file names and a bubbling TextChanged event is raised.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.Create.AuthoringCore;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.SharedUI;
using System.ComponentModel;
namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class NewEventPanel : UserControl
    {
        public NewEventPanel()
        {
            InitializeComponent();

            ErrorInputTB.Text = ResourceLoader.LoadString("IMPORTER_EVENTNAME_ILLEGAL");
            // The checkbox in both directions and each radio's Checked event re-run CheckUIStatus,
            // so enabled states follow the current target.
            AutoCreateDateCheckBox.Checked += (s, e) => CheckUIStatus();
            AutoCreateDateCheckBox.Unchecked += (s, e) => CheckUIStatus();
            EventRadio.Checked += (s, e) => CheckUIStatus();
            DeviceRadio.Checked += (s, e) => CheckUIStatus();

            // SelectedValue is read from each item's Caption, which DropDownOpened compares with
            // the typed text.
            EventComboBox.SelectedValuePath = "Caption";
            EventComboBox.Loaded += new RoutedEventHandler(EventComboBox_Loaded);
            // Text search is off so that typing does not auto-select a list entry by prefix.
            EventComboBox.IsTextSearchEnabled = false;
            EventComboBox.KeyDown += new KeyEventHandler(EventComboBox_KeyDown);
            // Preview events run before the combo handles the click, so clicking the event inputs
            // first switches the target to EventRadio; the device inputs below do the same for
            // DeviceRadio.
            EventComboBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(EventRadio_PreviewMouseLeftButtonDown);
            EventComboBox.DropDownOpened += new System.EventHandler(EventComboBox_DropDownOpened);

            OutPutDeviceComboBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DeviceRadio_PreviewMouseLeftButtonDown);
            EditMenuButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DeviceRadio_PreviewMouseLeftButtonDown);
        }

        #region new properties

        #region dependency object

        /// <summary>
        /// Bubbling event raised after each filtered edit of the event name, so outer elements can
        /// listen through TextChanged.
        /// </summary>
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            "TextChanged",
            RoutingStrategy.Bubble,
            typeof(TextChangedEventHandler),
            typeof(NewEventPanel));
        /// <summary>Mode 依赖属性</summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(NewEventPanelMode), typeof(NewEventPanel),
            new UIPropertyMetadata(NewEventPanelMode.None, DP_Callback));
        /// <summary>PresentMode 依赖属性</summary>
        public static readonly DependencyProperty PresentModeProperty =
            DependencyProperty.Register("PresentMode", typeof(PresentMode), typeof(NewEventPanel),
            new UIPropertyMetadata(PresentMode.Normal, DP_Callback));

        /// <summary>
        /// Both properties are registered on NewEventPanel, so the cast succeeds; the switch on the
        /// property name picks the matching update.
        /// </summary>
        private static void DP_Callback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NewEventPanel panel = sender as NewEventPanel;
            switch (e.Property.Name)
            {
                case "Mode":
                    panel.ChangeMode();
                    break;
                case "PresentMode":
                    panel.ChangePresentMode();
                    break;
            }
        }

        #endregion dependency object

        /// <summary>Mode属性</summary>
        [Category("Cyrofen Category")]
        public NewEventPanelMode Mode
        {
            get { return (NewEventPanelMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        [Category("Cyrofen Category")]
        public PresentMode PresentMode
        {
            get { return (PresentMode)GetValue(PresentModeProperty); }
            set { SetValue(PresentModeProperty, value); }
        }

        public event TextChangedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        #endregion new properties

        #region private field

        /// <summary>
        /// Stays null until EventComboBox_Loaded finds the template part; until then
        /// FocusOnEventComboBox does nothing and no input filtering runs.
        /// </summary>
        private TextBox _ComboTextBox = null;

        #endregion private field

        #region public API
        public string SpecificFolder
        {
            get
            {
                // Returns the button's content as text, or an empty string when it has no content.
                if (ImportLocationButton.Content != null)
                {
                    return ImportLocationButton.Content.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 使EventComboBox控件获得焦点，注意该控件使用了模板，控件内的TextBox在模板中，
        /// 对象不能被直接引用，但可以查找并引用的
        /// </summary>
        public void FocusOnEventComboBox()
        {
            if (null != _ComboTextBox)
            {
                _ComboTextBox.Focus();
            }
        }
        #endregion end public API

        #region private API

        private void CreateBindings()
        {
            Binding LocationBinding = new Binding();
            MultiBinding LocationMultiBinding = new MultiBinding();
            LocationMultiBinding.Bindings.Add(LocationBinding);

            MediaImportCollection<BindingInfo> InfoList = new MediaImportCollection<BindingInfo>();
        }

        /// <summary>
        /// 设置控件是否支持选择输入到设备
        /// </summary>
        /// <param name="bSupport"></param>
        private void SupportToDevice(bool bSupport)
        {
            if (bSupport)
            {
                // Column 0 and row 3 of LayoutGrid get 24 pixels and star height, or are shrunk to
                // zero, so turning off device support removes their space instead of leaving a
                // gap.
                LayoutGrid.ColumnDefinitions[0].Width = new GridLength(24);
                LayoutGrid.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                EventRadio.Visibility = Visibility.Visible;
                DeviceRadio.Visibility = Visibility.Visible;
            }
            else
            {
                LayoutGrid.ColumnDefinitions[0].Width = new GridLength(0);
                LayoutGrid.RowDefinitions[3].Height = new GridLength(0);
                EventRadio.Visibility = Visibility.Collapsed;
                DeviceRadio.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置控件是否支持以日期自动创建新事件
        /// </summary>
        /// <param name="bSupport"></param>
        private void SupportAutoCreateDate(bool bSupport)
        {
            if (bSupport)
            {
                // Row 1 holds the auto-create checkbox; a zero height removes the row along with
                // the collapsed checkbox.
                LayoutGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                AutoCreateDateCheckBox.IsEnabled = true;
                AutoCreateDateCheckBox.Visibility = Visibility.Visible;
            }
            else
            {
                LayoutGrid.RowDefinitions[1].Height = new GridLength(0);
                AutoCreateDateCheckBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置控件是否支持设置导入目标文件夹
        /// </summary>
        /// <param name="bSupport"></param>
        private void SupportChooseFolder(bool bSupport)
        {
            if (bSupport)
            {
                // Row 2 holds the folder chooser and is sized the same way as the other optional
                // rows.
                LayoutGrid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                ChooseFolderStackPanel.IsEnabled = true;
                ChooseFolderStackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                LayoutGrid.RowDefinitions[2].Height = new GridLength(0);
                ChooseFolderStackPanel.IsEnabled = false;
                ChooseFolderStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 控制控件动态改变界面
        /// </summary>
        private void ChangeMode()
        {
            // Convert.ToBoolean turns a nonzero flag intersection into true. For example, Mode =
            // ToDevice | ChooseFolder shows the device radios and the folder row and collapses the
            // auto-create row.
            bool bSupport = Convert.ToBoolean(Mode & NewEventPanelMode.ToDevice);
            SupportToDevice(bSupport);
            
            bSupport = Convert.ToBoolean(Mode & NewEventPanelMode.AutoCreateDate);
            SupportAutoCreateDate(bSupport);
            
            bSupport = Convert.ToBoolean(Mode & NewEventPanelMode.ChooseFolder);
            SupportChooseFolder(bSupport);

            // Runs after the layout changes because enablement in CheckUIStatus also depends on
            // Mode.
            CheckUIStatus();
        }

        private void ChangePresentMode(bool bDisplay)
        {
            // Every child except the last is hidden in display mode and shown otherwise;
            // DisplayTB's visibility is set separately after the loop.
            for (int i = 0, length = LayoutGrid.Children.Count; i < length - 1; i++)
            {
                LayoutGrid.Children[i].Visibility = bDisplay ? Visibility.Hidden : Visibility.Visible;
            }

            DisplayTB.Visibility = bDisplay ? Visibility.Visible : Visibility.Hidden;
            if (bDisplay)
            {
                // IsChecked is nullable, and comparing with true treats null as unchecked, which
                // leads to the device summary.
                if (true == EventRadio.IsChecked)
                {
                    DisplayTB.Text = ResourceLoader.LoadString("IMPORTER_EVENT_NAME") + ":" + EventComboBox.Text;
                }
                else
                {
                    // With no burner selected the device name stays empty.
                    DisplayTB.Text = ResourceLoader.LoadString("IMPORTER_DEVICE") + ":" + (OutPutDeviceComboBox.SelectedItem as Burner)?.FriendlyName;
                }
            }
        }
        private void ChangePresentMode()
        {
            // For example, PresentMode with the Display flag set gives true, and the inputs are
            // replaced by the summary text.
            bool bDisplay = Convert.ToBoolean(PresentMode & PresentMode.Display);
            ChangePresentMode(bDisplay);
        }

        private void EventRadio_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            EventRadio.IsChecked = true;
        }
        private void EventComboBox_DropDownOpened(object sender, System.EventArgs e)
        {
            // A null SelectedValue means no list item is selected, so there is nothing to compare.
            if (null != EventComboBox.SelectedValue)
            {
                string display = EventComboBox.Text;
                string selected = EventComboBox.SelectedValue.ToString();
                //If the name is like "abc-2008-08", "abc-2008-09", when pull down the combox list and select "abc-2008-09" directly,
                //we will take the name as "abc-2008-0" by the default(maybe .net treat this operation as key navigation).
                //So we'll deal with this bug here, set the Combox's SelectedValue value to -1 to avoid wrong key navigation.
                if (false == display.Equals(selected, StringComparison.InvariantCultureIgnoreCase))
                {
                    EventComboBox.SelectedIndex = -1;
                    // The text is reassigned after the index is cleared, so the name the user sees
                    // survives the deselection.
                    EventComboBox.Text = display;
                    if (null != _ComboTextBox)
                    {
                        _ComboTextBox.SelectAll();
                    }
                }
            }
        }

        private void DeviceRadio_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DeviceRadio.IsChecked = true;
        }

        void EventComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            //Fix bug 826628, while user enter "\", GG will crash, so we disable the editable textbox'carricon return key.
            if (Key.Return == e.Key)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// 当EventComboBox加载时，找出控件的模板中的EditableTextBox，进行文本限制和文本改动检测
        /// </summary>
        private void EventComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // PART_EditableTextBox is the editable text part of the ComboBox template; if a
            // template lacks it, the result is null and no length limit or filtering is applied.
            _ComboTextBox = EventComboBox.Template.FindName("PART_EditableTextBox", EventComboBox) as TextBox;
            if (null != _ComboTextBox)
            {
                // The event name is limited to 64 characters.
                _ComboTextBox.MaxLength = 64;
                _ComboTextBox.TextChanged += new TextChangedEventHandler(_ComboTextBox_TextChanged);
                _ComboTextBox.Focus();
            }
        }
        private bool IsBadChar(char c)
        {
            // These are the characters Windows does not allow in file names; the array is built
            // again on each call.
            char[] badChars = new char[] { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };
            foreach (char cc in badChars)
            {
                if (cc == c)
                {
                    return true;
                }
            }
            return false;
        }
        void _ComboTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The caret is moved back by the number of removed characters that stood before it.
            // For example, text "ab?c" with the caret at 3 has '?' at index 2 < 3, so dec = 1, the
            // text becomes "abc" and the caret 2.
            int index = _ComboTextBox.CaretIndex;
            string localtext = _ComboTextBox.Text;
            char[] bufList = localtext.ToCharArray();
            int oldLength = bufList.Length;
            localtext = string.Empty;
            int dec = 0;
            bool hasBadChar = false;
            for (int i = 0; i < oldLength; i++)
            {
                if (!IsBadChar(bufList[i]))
                {
                    localtext += bufList[i];
                }
                else
                {
                    if (i < index)
                    {
                        dec++;
                    }
                    hasBadChar = true;
                }
            }
            // If assigning Text raises this handler again, that pass finds no bad characters and
            // changes nothing further.
            _ComboTextBox.Text = localtext;
            _ComboTextBox.CaretIndex = index - dec;
            // The popup opens when this edit removed something and closes on the next edit that is
            // clean.
            ErrorInputPopup.IsOpen = hasBadChar;
            // Tag records the result of this edit as "error" or "ok".
            EventComboBox.Tag = hasBadChar ? "error" : "ok";
            // The routed event is raised after filtering, on every edit, including edits where
            // nothing was removed.
            TextChangedEventArgs args = new TextChangedEventArgs(TextChangedEvent, UndoAction.None);

            this.RaiseEvent(args);
           
            
        }

        /// <summary>
        /// 根据UI状态，调整界面
        /// </summary>
        private void CheckUIStatus()
        {
            // .Value assumes the radio and the checkbox never hold the indeterminate null state.
            bool bDeviceToEvent = EventRadio.IsChecked.Value;
            bool AutoCreateDate = AutoCreateDateCheckBox.IsChecked.Value;
            //只有选择导入到事件才用选择文件夹
            ChooseFolderStackPanel.IsEnabled = AutoCreateDateCheckBox.IsEnabled = bDeviceToEvent;


            // The device combo and edit button are enabled exactly when the event target is not
            // chosen.
            OutPutDeviceComboBox.IsEnabled = EditMenuButton.IsEnabled = !bDeviceToEvent;

            // The capacity panel is shown only for the device target; Hidden keeps its space.
            D2DCapacityStackPanel.Visibility = bDeviceToEvent ? Visibility.Hidden : Visibility.Visible;

            // For example, with AutoCreateDate in Mode, the event target chosen and the checkbox
            // checked, the name combo is disabled; without that flag, only the target decides.
            bool IsSupportAutoCreate = Convert.ToBoolean(Mode & NewEventPanelMode.AutoCreateDate);
            if (!IsSupportAutoCreate)
            {
                EventComboBox.IsEnabled = bDeviceToEvent;
            }
            else
            {
                EventComboBox.IsEnabled = (bDeviceToEvent && !AutoCreateDate);
            }
           
        }
        #endregion end private API
    }
}
