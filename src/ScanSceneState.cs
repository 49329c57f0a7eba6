namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Begin and End bracket one scan; Finished is a separate state.
    /// </summary>
    public enum ScanSceneState
    {
        Begin,
        End,
        Finished
    }
}
