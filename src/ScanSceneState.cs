namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Begin and End bracket one scene of a tape scan; Finished marks the end of the tape.
    /// </summary>
    public enum ScanSceneState
    {
        Begin,
        End,
        Finished
    }
}
