using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Cyrofen.FensaVik.DeviceIOWrapper;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The play button in the thumbnail of an item template. A click (or RaiseButtonClick) reaches
    /// the importers through the static ButtonClick event, pointing at it through MouseOver, so they
    /// can show it for a playable item or collapse it. While a clip plays, the player draws into
    /// D3DImage, which the button shows as its background; RemovePlayHandle puts that picture back
    /// after another one was set through SetD3DImageBrush.
    /// </summary>
    public class PlayHandle : Button
    {
        public static event PlayHandleEventHandler ButtonClick;
        public static event PlayHandleEventHandler MouseOver;

        private readonly ImageBrush _D3DImageBrush;

        public PlayHandle()
        {
            D3DImage = new MediaImporterD3DImage();
            _D3DImageBrush = new ImageBrush(D3DImage);
            Background = _D3DImageBrush;
        }

        public MediaImporterD3DImage D3DImage { get; private set; }

        /// <summary>
        /// The window handle the player renders for: that of the window showing this button, or
        /// zero while it is not shown.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                return source == null ? IntPtr.Zero : source.Handle;
            }
        }

        public void RaiseButtonClick()
        {
            if (ButtonClick != null)
            {
                ButtonClick(this);
            }
        }

        public void SetD3DImageBrush(ImageSource imageSource)
        {
            Background = new ImageBrush(imageSource);
        }

        public void RemovePlayHandle()
        {
            Background = _D3DImageBrush;
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseButtonClick();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (MouseOver != null)
            {
                MouseOver(this);
            }
        }
    }
}
