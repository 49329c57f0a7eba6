/*
 * Win32 user32 imports. FullScreenWindow uses them to get the desktop window and read its screen
 * rectangle; matching device-context get and release calls are also declared. Every import names
 * the exact exported function.
 */
using System;
using System.Runtime.InteropServices;

namespace Cyrofen.FensaVik.MediaImporter
{
public class ScreenHelper
{
    #region User32.dll

    public class User32
    {
        /// <summary>
        /// Sequential layout keeps the four ints in the native RECT field order: left, top, right,
        /// bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// The rectangle is passed by reference and filled in screen coordinates.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect); 
    }
    #endregion
}
}
