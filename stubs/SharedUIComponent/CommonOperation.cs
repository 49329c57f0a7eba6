// Stand-in for the host's SharedUI visual-tree helpers (CommonOperation), with only the members
// that src/ calls.
using System;
using System.Windows;
using System.Windows.Media;

namespace Cyrofen.FensaVik.SharedUI
{
    public static partial class CommonOperation
    {
        /// <summary>The element itself or its nearest visual parent of the given type; null if none.</summary>
        public static DependencyObject FindAncestor(Type ancestorType, DependencyObject element)
        {
            while (element != null && !ancestorType.IsInstanceOfType(element))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element;
        }
    }
}
