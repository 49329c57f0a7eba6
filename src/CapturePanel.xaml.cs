/*
 * Switches a capture panel between a preview state and a recording state, using two storyboards
 * taken from the control's resources, and shows the elapsed recording time. ShowRecordContent
 * turns preview control off and plays the slide-right animation. When that animation completes,
 * the record content is shown and the preview button hidden. HideRecordContent plays the
 * slide-left animation and, on completion, reverses that swap and turns preview control back on.
 * Both calls reset the time display to 00:00:00. Whenever the capture-image button's visibility
 * changes while EnableCaptureImage is false, the button is collapsed again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for CapturePanel.xaml
    /// </summary>
    public partial class CapturePanel : UserControl
    {
        /// <summary>
        /// Defaults to true. ShowRecordContent sets it to false, and it returns to true only when
        /// the slide-left animation completes.
        /// </summary>
        public static readonly DependencyProperty EnablePreviewControlProperty = DependencyProperty.Register(
                                                                            "EnablePreviewControl", 
                                                                            typeof(bool), 
                                                                            typeof(CapturePanel),
                                                                            new UIPropertyMetadata(true));

        /// <summary>
        /// Defaults to true. When false, the capture-image button is forced to Collapsed each time
        /// its visibility changes.
        /// </summary>
        public static readonly DependencyProperty EnableCaptureImageProperty = DependencyProperty.Register(
                                                                            "EnableCaptureImage",
                                                                            typeof(bool),
                                                                            typeof(CapturePanel),
                                                                            new UIPropertyMetadata(true));

        /// <summary>
        /// Both stay null if the resource is missing or is not a Storyboard. In that case show and
        /// hide skip both the animation and its completion handler, so the visibility swap never
        /// happens.
        /// </summary>
        private Storyboard _SlideRight = null;
        private Storyboard _SlideLeft = null;

        public CapturePanel()
        {
            InitializeComponent();

            CaptureImageBT.IsVisibleChanged += new DependencyPropertyChangedEventHandler(CaptureImageBT_IsVisibleChanged);
            
            // The ResourceDictionary indexer returns null for a missing key, and `as` returns null
            // for a wrong type, so neither case throws here.
            _SlideRight = this.Resources["SlideRight"] as Storyboard;
            _SlideLeft = this.Resources["SlideLeft"] as Storyboard;
        }

        [System.ComponentModel.Category("Cyrofen Category")]
        public bool EnablePreviewControl
        {
            get { return (bool)GetValue(EnablePreviewControlProperty); }
            set { SetValue(EnablePreviewControlProperty, value); }
        }

        [System.ComponentModel.Category("Cyrofen Category")]
        public bool EnableCaptureImage
        {
            get { return (bool)GetValue(EnableCaptureImageProperty); }
            set { SetValue(EnableCaptureImageProperty, value); }
        }

        public void ShowRecordContent()
        {           
            this.EnablePreviewControl = false;
            
            if (_SlideRight != null)
            {
                // The handler is attached on each call and detaches itself when it runs, so each
                // Begin performs the visibility swap once.
                _SlideRight.Completed += new System.EventHandler(_SlideRight_Completed);
                _SlideRight.Begin();
            }
            
            SetRecordTime(0, 0, 0);
        }

        void _SlideRight_Completed(object sender, System.EventArgs e)
        {
            // Removing with a new delegate instance works because delegates for the same method
            // and target compare equal.
            _SlideRight.Completed -= new System.EventHandler(_SlideRight_Completed);
            RecordContent.Visibility = Visibility.Visible;
            PreviewButton.Visibility = Visibility.Hidden;
        }

        public void HideRecordContent()
        {
            if (_SlideLeft != null)
            {
                // Same attach-and-self-detach pattern as the slide-right path.
                _SlideLeft.Completed += new System.EventHandler(_SlideLeft_Completed);
                _SlideLeft.Begin();
            }
            
            SetRecordTime(0, 0, 0);
        }

        void _SlideLeft_Completed(object sender, System.EventArgs e)
        {
            _SlideLeft.Completed -= new System.EventHandler(_SlideLeft_Completed);
            RecordContent.Visibility = Visibility.Hidden;
            PreviewButton.Visibility = Visibility.Visible;
            this.EnablePreviewControl = true;
        }

        public void SetRecordTime(uint h, uint m, uint s)
        {
            // Each part is padded to two digits, so SetRecordTime(1, 5, 42) gives "01:05:42".
            // Larger values are not cut, so 123 hours shows as "123".
            RecordTB.Text = "" + h.ToString().PadLeft(2, '0') + ":" + m.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0');
        }

        void CaptureImageBT_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Collapsing the button flips IsVisible and raises this event again. On that second
            // pass the Collapsed check stops any further setting.
            if (!this.EnableCaptureImage && CaptureImageBT.Visibility != Visibility.Collapsed)
            {
                CaptureImageBT.Visibility = Visibility.Collapsed;
            }
        }
    }
}
