// Stand-in for the host's Core library: the command model that a view model's commands derive from
// and the host's common string table, with only the members that src/ calls.
using System.Windows.Input;

namespace Cyrofen.FensaVik.Core
{
    /// <summary>
    /// A command of a view model: Command is the routed command a control is given, and a
    /// CommandBinding on the view runs OnExecute when the control invokes it.
    /// </summary>
    public class CommandModel
    {
        private readonly RoutedCommand _command = new RoutedCommand();

        public RoutedCommand Command
        {
            get { return _command; }
        }

        public virtual void OnExecute(object sender, ExecutedRoutedEventArgs e)
        {
        }
    }

    /// <summary>The host's common strings are not available here: a string is shown by its ID.</summary>
    public static class CommonResourceLoader
    {
        public static string LoadString(string id)
        {
            return id;
        }
    }
}
