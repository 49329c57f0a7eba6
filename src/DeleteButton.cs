using System.Windows.Controls;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The delete button of a tray item: a click is told to every listener with the button, whose
    /// DataContext is the item.
    /// </summary>
    public class DeleteButton : Button
    {
        public static event DeleteButtonEventHandler ButtonClick;

        protected override void OnClick()
        {
            base.OnClick();
            ButtonClick?.Invoke(this);
        }
    }
}
