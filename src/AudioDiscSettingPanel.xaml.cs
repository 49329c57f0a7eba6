/*
 * Drives a settings panel that slides either a naming-rule grid or a disc-info grid into view over
 * a main grid and then slides it back out. Each show handler disables MainGrid and places the
 * target grid one panel-width to the left. It then hides the other grid, writes that width into
 * the show storyboard's first key frames and starts the storyboard. Each back handler disables
 * MainGrid and starts the matching hide storyboard. All four storyboards share one Completed
 * handler that re-enables MainGrid, so clicks are blocked while a slide runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for AudioDiscSettingPanel.xaml
    /// </summary>
    public partial class AudioDiscSettingPanel : UserControl
    {
        /// <summary>
        /// Four storyboards looked up from the control's resources; any of them is null if its key
        /// is absent, and every use checks for that before starting it.
        /// </summary>
        private Storyboard _showNameGrid;
        private Storyboard _hideNameGrid;
        private Storyboard _showCDInfoGrid;
        private Storyboard _hideCDInfoGrid;
        public AudioDiscSettingPanel()
        {
            InitializeComponent();
            // Resources are read after InitializeComponent because the resource dictionary
            // declared in the XAML is only populated once the markup has been loaded.
            _showNameGrid = this.Resources["NamingGridShow"] as Storyboard;
            if (null != _showNameGrid)
            {
                // The same handler is attached to every storyboard, so the completion of any slide
                // turns MainGrid back on.
                _showNameGrid.Completed += new EventHandler(_Slide_Completed);
            }
            _hideNameGrid = this.Resources["NamingGridHide"] as Storyboard;
            if (null != _hideNameGrid)
            {
                _hideNameGrid.Completed += new EventHandler(_Slide_Completed);
            }
            _showCDInfoGrid = this.Resources["CDInfoGridShow"] as Storyboard;
            if (null != _showCDInfoGrid)
            {
                _showCDInfoGrid.Completed += new EventHandler(_Slide_Completed);
            }
            _hideCDInfoGrid = this.Resources["CDInfoGridHide"] as Storyboard;
            if (null != _hideCDInfoGrid)
            {
                _hideCDInfoGrid.Completed += new EventHandler(_Slide_Completed);
            }

            // The handlers pair off as show and back for the naming grid and show and back for the
            // disc-info grid.
            NamingRuleBT.Click += new RoutedEventHandler(NamingRuleBT_Click);
            EditCDInfo.Click += new RoutedEventHandler(EditCDInfo_Click);
            NamingBackBT.Click += new RoutedEventHandler(NamingBackBT_Click);
            CDInfoBackBT.Click += new RoutedEventHandler(CDInfoBackBT_Click);
            this.Loaded += new RoutedEventHandler(AudioDiscSettingPanel_Loaded);
        }

        /// <summary>
        /// Loaded can be raised more than once in WPF, so the labels are rebuilt each time the
        /// panel enters the visual tree.
        /// </summary>
        void AudioDiscSettingPanel_Loaded(object sender, RoutedEventArgs e)
        {
            InitString();
        }

        private void InitString()
        {
            // Each radio label spells a file-naming pattern from localized field names in angle
            // brackets; the album option reads <album>-<number>.<title>, with the localized words
            // in place of the field names.
            NumTrackRadioBtn.Content = "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_NUMBER") + ">." + "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_TITLE") + ">";
            AlbumNumTrackRadioBtn.Content = "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_ALBUM") + ">-" + "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_NUMBER") + ">." + "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_TITLE") + ">";
            ArtistNumTraceRadioBtn.Content = "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_ARTIST") + ">-" + "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_NUMBER") + ">." + "<" + ResourceLoader.LoadString("IMPORTER_AUDIODISC_TITLE") + ">";
            GetCDTEXTCheckBox.Content = ResourceLoader.LoadString("IMPORTER_AUDIODISC_GETCDTEXT");
            GetFREEDBCheckBox.Content = ResourceLoader.LoadString("IMPORTER_AUDIODISC_GETFREEDB");
        }

        /// <summary>
        /// Only disables input and starts the hide storyboard; MainGrid comes back on in
        /// _Slide_Completed when the storyboard finishes.
        /// </summary>
        void CDInfoBackBT_Click(object sender, RoutedEventArgs e)
        {
            MainGrid.IsEnabled = false;
            if (null != _hideCDInfoGrid)
            {
                _hideCDInfoGrid.Begin();
            }
            
        }

        void NamingBackBT_Click(object sender, RoutedEventArgs e)
        {
            MainGrid.IsEnabled = false;
            if (null != _hideNameGrid)
            {
                _hideNameGrid.Begin();
            }
        }

        void EditCDInfo_Click(object sender, RoutedEventArgs e)
        {
            MainGrid.IsEnabled = false;
            // ActualWidth is read at click time so the offset matches the current layout; for a
            // 600-pixel-wide MainGrid the margin becomes (-600, 0, 600, 0), which puts CDInfoGrid
            // exactly one width to the left of its normal place.
            double dActualWidth = MainGrid.ActualWidth;
            CDInfoGrid.Margin = new Thickness((-dActualWidth), 0, dActualWidth, 0);
            CDInfoGrid.Visibility = Visibility.Visible;
            // Hiding the naming grid keeps both overlay grids from being visible at once.
            NamingGrid.Visibility = Visibility.Hidden;
            // The first two children of the storyboard must be DoubleAnimationUsingKeyFrames with
            // at least one key frame, or the cast yields null and this throws; for a width of 600,
            // both first-frame values become 600.
            if (_showCDInfoGrid != null)
            {
                ((_showCDInfoGrid.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]).Value = dActualWidth;
                ((_showCDInfoGrid.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0]).Value = dActualWidth;
                _showCDInfoGrid.Begin();
            }
        }

        /// <summary>
        /// Mirrors EditCDInfo_Click with the roles of the two grids swapped.
        /// </summary>
        void NamingRuleBT_Click(object sender, RoutedEventArgs e)
        {
            MainGrid.IsEnabled = false;
            double dActualWidth = MainGrid.ActualWidth;
            NamingGrid.Margin = new Thickness((-dActualWidth), 0, dActualWidth, 0);
            NamingGrid.Visibility = Visibility.Visible;
            CDInfoGrid.Visibility = Visibility.Hidden;
            if (null != _showNameGrid)
            {
                ((_showNameGrid.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]).Value = dActualWidth;
                ((_showNameGrid.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0]).Value = dActualWidth;
                _showNameGrid.Begin();
            }
            
        }

        /// <summary>
        /// Shared by all four storyboards; this is the only place MainGrid is enabled again after a
        /// click has disabled it.
        /// </summary>
        void _Slide_Completed(object sender, EventArgs e)
        {
            MainGrid.IsEnabled = true;
        }
    }
}
