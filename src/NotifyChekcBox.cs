using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The check box of a DVD title: it registers itself with the shared title-selection helper once
    /// loaded and tells every listener when the user checks or clears it.
    /// </summary>
    public class NotifyChekcBox : CheckBox
    {
        public static event CheckBoxCheckEventHandler Check;

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(NotifyChekcBox), new PropertyMetadata(0));

        public NotifyChekcBox()
        {
            this.Loaded += (sender, e) => ImportDVDHelper.GetInstance().AddTitleCheckBox(this);
        }

        /// <summary>
        /// The title index, bound by the title template.
        /// </summary>
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            Check?.Invoke(this, true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            Check?.Invoke(this, false);
        }
    }
}
