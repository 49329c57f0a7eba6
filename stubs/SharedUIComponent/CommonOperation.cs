// Stand-in for the host's SharedUIComponent library: the visual-tree helper, with only the members
// that src/ calls.
using System;
using System.Windows;
using System.Windows.Media;

namespace Cyrofen.FensaVik.SharedUI
{
    public static class CommonOperation
    {
        /// <summary>The nearest element of the given type from the element up its visual parents, or null.</summary>
        public static DependencyObject FindAncestor(Type type, DependencyObject element)
        {
            while (element != null && !type.IsInstanceOfType(element))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element;
        }
    }
}
