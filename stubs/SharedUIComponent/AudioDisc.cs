// Stand-in for the host's SharedUIComponent library: the visual-tree helper, with the member that
// the audio CD page calls (other areas add theirs to the same partial class).
using System.Windows;
using System.Windows.Media;

namespace Cyrofen.FensaVik.SharedUI
{
    public static partial class CommonOperation
    {
        /// <summary>The first element under root (depth first) whose Name is name, or null.</summary>
        public static FrameworkElement GetDescendantByName(Visual root, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                Visual child = VisualTreeHelper.GetChild(root, i) as Visual;
                if (child == null)
                {
                    continue;
                }
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == name)
                {
                    return element;
                }
                element = GetDescendantByName(child, name);
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }
    }
}
