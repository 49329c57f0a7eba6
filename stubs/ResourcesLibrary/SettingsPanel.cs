// Stand-in for the host's ResourcesLibrary assembly: the settings panel that slides out beside an
// import page. Here a toggle button opens and closes it; while open it shows the content the
// plug-in set, and each open or close is reported through SlideCompleted.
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
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(_toggle, Dock.Top);
            panel.Children.Add(_toggle);
            panel.Children.Add(_content);
            Content = panel;
            _toggle.Checked += delegate { IsOpen = true; };
            _toggle.Unchecked += delegate { IsOpen = false; };
        }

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
                _content.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _toggle.IsChecked = value;
                SlideCompleted?.Invoke(value);
            }
        }

        public void SetContent(object content)
        {
            _content.Content = content;
        }

        public void RemoveContent(object content)
        {
            if (_content.Content == content)
            {
                _content.Content = null;
            }
        }
    }
}
