// Stand-in for the host's ResourcesLibrary: the settings panel that slides in over a page, with only
// the members that src/ calls. Here it is a plain toggle button that shows or hides the content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ResourcesLibrary
{
    public delegate void SlideCompletedEventHandler(bool bSlideIn);

    public class SettingsPanel : UserControl
    {
        private readonly ToggleButton _toggle = new ToggleButton { Content = "Settings" };
        private readonly ContentControl _content = new ContentControl { Visibility = Visibility.Collapsed };

        public SettingsPanel()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(_toggle);
            panel.Children.Add(_content);
            Content = panel;
            _toggle.Checked += (s, e) => IsOpen = true;
            _toggle.Unchecked += (s, e) => IsOpen = false;
        }

        /// <summary>Raised when the panel has opened (true) or closed (false).</summary>
        public event SlideCompletedEventHandler SlideCompleted;

        public bool IsOpen
        {
            get { return _content.Visibility == Visibility.Visible; }
            set
            {
                if (value == IsOpen)
                {
                    return;
                }
                _toggle.IsChecked = value;
                _content.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                SlideCompleted?.Invoke(value);
            }
        }

        public void SetContent(UIElement content)
        {
            _content.Content = content;
        }

        public void RemoveContent(UIElement content)
        {
            if (_content.Content == content)
            {
                _content.Content = null;
            }
        }
    }
}
