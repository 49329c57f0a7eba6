// Stand-in for the host's DeviceIOWrapper library: the image that shows a player's or capture
// device's Direct3D surface in WPF.
using System;
using System.Windows;
using System.Windows.Interop;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public class MediaImporterD3DImage : D3DImage
    {
        /// <summary>Shows the surface (an IDirect3DSurface9 pointer).</summary>
        public void SetD3DImage(IntPtr surface)
        {
            Lock();
            SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface);
            Unlock();
            UpdateD3DImage();
        }

        /// <summary>The surface holds a new frame: it is drawn again.</summary>
        public void UpdateD3DImage()
        {
            if (IsFrontBufferAvailable && PixelWidth > 0 && PixelHeight > 0)
            {
                Lock();
                AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
                Unlock();
            }
        }

        public void ClearD3DImage()
        {
            Lock();
            SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
            Unlock();
        }
    }
}
