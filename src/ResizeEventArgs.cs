/*
 * Callback signature that gets a new width and height as plain ints.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
    public delegate void ResizeEventHandler(int nWidth, int nHeight);
}
