/*
 * Contract for objects that set up and later remove their own bindings.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    #region base data model
    public interface IBindingInfo
    {
        void SetUpBinding();
        void RemoveBinding();
    }
    #endregion
}
