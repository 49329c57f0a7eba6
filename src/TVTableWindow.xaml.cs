/*
 * A modal window that lists regions and channels and lets the user start or stop a scan, driven
 * entirely through static members. Domodal creates the single instance and blocks in ShowDialog,
 * while other code updates progress, switches the UI state or closes it through the other static
 * methods. User actions leave the window only as static events. The Scan button's text doubles as
 * the scan state, and each click compares it with the scan resource string to decide whether to
 * start or stop. Closing is refused unless it goes through CloseDialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cyrofen.FensaVik.DeviceIOWrapper;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for TVTableWindow.xaml
    /// </summary>
    public partial class TVTableWindow : Window
    {
        //===== Singleton =====
        private static TVTableWindow _Instance = null;

        /// <summary>
        /// Set only by CloseDialog. While it is false, OnClosing cancels every close request, such
        /// as Alt+F4.
        /// </summary>
        private static bool _CloseFlag = false;
        /// <summary>
        /// Cleared while SetBinding sets the radios from the device, so those programmatic Checked
        /// events are not reported as user choices.
        /// </summary>
        private bool _IsInputSignalTypeChanged = true;

        //===== Constructors =====
        protected TVTableWindow()
        {
            InitializeComponent();

            ScanButton.Click += new RoutedEventHandler(ScanButton_Click);
            ExitButton.Click += new RoutedEventHandler(ExitButton_Click);
            CableRadio.Checked += new RoutedEventHandler(InputRadio_Checked);
            AntennaRadio.Checked += new RoutedEventHandler(InputRadio_Checked);
            MouseLeftButtonDown += new MouseButtonEventHandler(TVTableWindow_MouseLeftButtonDown);
        }

        private void InputRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (false == _IsInputSignalTypeChanged)
                return;

            if (null != InputRadioButtonCheck)
                InputRadioButtonCheck(sender == CableRadio);
        }

        //===== Static Methods =====
        public static void Domodal(TVImportDataModel tvImportDataModel, bool bAutoScan)
        {
            _CloseFlag = false;
            // Any previous instance is simply replaced. The constructor is protected, so outside
            // code creates the window through this method.
            _Instance = new TVTableWindow();
            _Instance.Owner = Application.Current.MainWindow;
            _Instance.SetBinding(tvImportDataModel, bAutoScan);

            IsOpened = true;
            // ShowDialog blocks until the window closes, so the remaining static methods are
            // reached from handlers that run meanwhile.
            _Instance.ShowDialog();
        }
        public static void CloseDialog()
        {
            // This must be set before Close, otherwise OnClosing cancels the close.
            _CloseFlag = true;
            IsOpened = false;

            if (null != _Instance)
                _Instance.Close();

            _Instance = null;
        }
        public static void SetProgressValue(double dbValue)
        {
            if (IsOpened)
            {
                _Instance.ScanNotifyProgress.Value = dbValue;
            }
        }
        public static void EnableTVTableWindowUI(bool bEnable)
        {
            if (null != _Instance)
                _Instance.EnableUIs(bEnable);
        }
        public static void Clean()
        {
            // Resets the static state without closing the window.
            IsOpened = false;
            _Instance = null;
        }



        //===== events =====
        public static event ButtonClickEventHandler ScanButtonClick;
        /// <summary>
        /// Raised before CloseDialog runs, so subscribers still see the window open.
        /// </summary>
        public static event RoutedEventHandler ExitButtonClick;
        /// <summary>
        /// Receives true when the cable radio was checked and false for antenna.
        /// </summary>
        public static event VoidOneDelegate InputRadioButtonCheck;

        //===== Properties =====
        public static Boolean IsOpened { get; set; }


        //===== Methods =====
        void TVTableWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        void ChangeMode(bool bIsAnalog)
        {
            GridView gv = ChannelListView.View as GridView;

            // SetBinding passes true when the device is a TV card. The input type radios are then
            // shown and the third channel column shrinks to zero width. For other devices, the
            // radios collapse and that column is 200 device-independent pixels wide.
            if (false == bIsAnalog)
            {
                TVInputTypeStackPanel.Visibility = Visibility.Collapsed;
                gv.Columns[2].Width = 200d;
            }
            else
            {
                TVInputTypeStackPanel.Visibility = Visibility.Visible;
                gv.Columns[2].Width = 0d;
            }
        }

        void SetBinding(TVImportDataModel tvImportDataModel, bool bAutoScan)
        {
            //Hide "TV Input Type", when current device is not TVCard
            ChangeMode(_EDeviceType.eDT_CapTVCard == tvImportDataModel.CurrentMediaDevice.DeviceType);

            //Bind source of list view
            RegionComboBox.ItemsSource = tvImportDataModel.CountryList;
            ChannelListView.ItemsSource = tvImportDataModel.ChannelList;
            // The value returned for the device's current country is used directly as the region
            // combo box index.
            RegionComboBox.SelectedIndex = GGDeviceIOManager.GetInstance().
                GetTVCurrentCountry(tvImportDataModel.CurrentMediaDevice.DeviceIODevice);
            // Both radios are cleared first, so a device reporting neither antenna nor cable
            // leaves no radio checked.
            CableRadio.IsChecked = AntennaRadio.IsChecked = false;
            _ECapDevTVInputSignalType signalType = GGDeviceIOManager.GetInstance().
                GetTVCurrentInputSignalType(tvImportDataModel.CurrentMediaDevice.DeviceIODevice);
            _IsInputSignalTypeChanged = false;
            if (_ECapDevTVInputSignalType.eCDitst_Antenna == signalType)
                AntennaRadio.IsChecked = true;
            else if (_ECapDevTVInputSignalType.eCDitst_Cable == signalType)
                CableRadio.IsChecked = true;
            _IsInputSignalTypeChanged = true;

            // With auto-scan, the window opens in the scanning state: the button shows Stop and
            // the other inputs are disabled.
            EnableUIs(!bAutoScan);
        }

        void ScanButton_Click(object sender, RoutedEventArgs e)
        {
            // Scan text means idle, so this click starts a scan and locks the inputs. Stop text
            // means this click stops the scan.
            bool bIsStart = ((string)(ScanButton.Content) ==
                ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SCAN"));

            EnableUIs(!bIsStart);

            bool bIsCableChecked = CableRadio.IsChecked ?? false;
            if (null != ScanButtonClick)
                ScanButtonClick(sender, e, bIsStart, bIsCableChecked,
                    RegionComboBox.SelectedIndex);
        }
        void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != ExitButtonClick)
                ExitButtonClick(sender, e);

            CloseDialog();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (false == _CloseFlag)
                e.Cancel = true;

            base.OnClosing(e);
        }
        protected override void OnClosed(EventArgs e)
        {
            // If the button still shows Stop at close, subscribers get a ScanButtonClick with the
            // start flag false and null event args. This is the same signal a Stop click sends.
            bool bIsStart = ((string)(ScanButton.Content) ==
                ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SCAN"));

            EnableUIs(!bIsStart);
            bool bIsCableChecked = CableRadio.IsChecked ?? false;
            int nRegionIndex = RegionComboBox.SelectedIndex;

            // Detach the handlers to release memory.
            ScanButton.Click -= new RoutedEventHandler(ScanButton_Click);
            ExitButton.Click -= new RoutedEventHandler(ExitButton_Click);
            MouseLeftButtonDown -= new MouseButtonEventHandler(TVTableWindow_MouseLeftButtonDown);

            // Empty the item sources to release memory.
            RegionComboBox.ItemsSource = null;
            ChannelListView.ItemsSource = null;

            if (null != ScanButtonClick && (!bIsStart))
                ScanButtonClick(ScanButton, null, bIsStart, bIsCableChecked,
                    nRegionIndex);

            IsOpened = false;
            base.OnClosed(e);
        }

        void EnableUIs(bool bIsEnable)
        {
            // Enabled means idle: the button offers Scan and the inputs are usable. Disabled means
            // scanning: it offers Stop, and the region, exit and radio controls are locked.
            ScanButton.Content = (bIsEnable ?
                ResourceLoader.LoadString("IMPORTER_CAPTURECARD_SCAN") :
                ResourceLoader.LoadString("IMPORTER_CAPTURECARD_STOP"));

            ScanButton.ToolTip = (bIsEnable ?
                ResourceLoader.LoadString("IMPORTER_CAPTURECARD_STARTSCAN") :
                ResourceLoader.LoadString("IMPORTER_CAPTURECARD_STOPSCAN"));

            RegionComboBox.IsEnabled = ExitButton.IsEnabled =
                CableRadio.IsEnabled = AntennaRadio.IsEnabled = bIsEnable;
        }
    }
}
