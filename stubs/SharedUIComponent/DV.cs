// Stand-in for the host's SharedUIComponent library: the member of the group list box that the DV
// importer calls while it scans a tape.
namespace Cyrofen.FensaVik.SharedUI
{
    public partial class GroupListBox
    {
        /// <summary>Lets the user select items, or not (the list then takes no mouse input).</summary>
        public void EnableSelect(bool enable)
        {
            IsHitTestVisible = enable;
        }
    }
}
