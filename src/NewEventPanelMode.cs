/*
 * The named modes are single bits, and All sets every bit through 0xFFFF.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public enum NewEventPanelMode
    {
        None = 0,
        ToDevice = 0x0001,
        ChooseFolder = 0x0002,
        AutoCreateDate = 0x0004,
        All = 0xFFFF
    }
}
