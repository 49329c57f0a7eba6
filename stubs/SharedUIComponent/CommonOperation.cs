// Stand-in for the host's SharedUIComponent library: helpers that search the visual tree.
using System;
using System.Windows;
using System.Windows.Media;

namespace Cyrofen.FensaVik.SharedUI
{
    public static class CommonOperation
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

        /// <summary>The first element down the visual tree with the name, or null.</summary>
        public static FrameworkElement GetDescendantByName(DependencyObject element, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                FrameworkElement found = (child is FrameworkElement && ((FrameworkElement)child).Name == name)
                    ? (FrameworkElement)child : GetDescendantByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
