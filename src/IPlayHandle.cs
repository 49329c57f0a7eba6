/*
 * Contract for a playback surface that exposes its native window handle and the item it plays, and
 * that can take an image to show.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Cyrofen.FensaVik.MediaImporter
{
    public interface IPlayHandle
    {
        IntPtr Handle { get; }
        DeviceIOWrapper.ImportItem ImportItem { get; }

        void SetImageSource(ImageSource imageSource);
        void Destroy();
    }
}
