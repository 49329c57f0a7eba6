/*
 * Callback signature that receives the concrete PlayHandle class rather than the IPlayHandle
 * interface.
 */
using System.Windows;
using Cyrofen.FensaVik.DeviceIOWrapper;

namespace Cyrofen.FensaVik.MediaImporter
{
    public delegate void PlayHandleEventHandler(PlayHandle playHandle);
}
