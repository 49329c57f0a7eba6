// Stand-in for the host's SharedUIComponent library: helpers that search the visual tree, with only
// the members that src/ calls (the audio CD page's GetDescendantByName is in AudioDisc.cs).
using System;
using System.Windows;
using System.Windows.Media;

namespace Cyrofen.FensaVik.SharedUI
{
    public static partial class CommonOperation
    {
        /// <summary>The nearest element up the tree (the element itself first) that is of the type, or null.</summary>
        public static FrameworkElement FindAncestor(Type type, DependencyObject element)
        {
            while (element != null && !type.IsInstanceOfType(element))
            {
                DependencyObject parent = (element is Visual) ? VisualTreeHelper.GetParent(element) : null;
                element = parent ?? LogicalTreeHelper.GetParent(element);
            }
            return element as FrameworkElement;
        }
    }
}
