// Stand-in for the host's AuthoringCore library (the disc engine and burner): only the members that
// src/ calls. No burner is present and no disc is inserted.
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.Create.AuthoringCore
{
    /// <summary>The bar showing how much of the disc a project fills.</summary>
    public class DiscCapacity : Control
    {
        public static readonly DependencyProperty DiscSizeProperty =
            DependencyProperty.Register("DiscSize", typeof(double), typeof(DiscCapacity), new PropertyMetadata(0.0));

        public static readonly DependencyProperty CurrentSizeProperty =
            DependencyProperty.Register("CurrentSize", typeof(double), typeof(DiscCapacity), new PropertyMetadata(0.0));
    }
}
