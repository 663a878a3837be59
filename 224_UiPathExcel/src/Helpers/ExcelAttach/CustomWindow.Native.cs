using System;
using System.Runtime.InteropServices;

namespace UiPath.Excel.Helpers.ExcelAttach
{
    /// <summary>
    /// The window class structure that RegisterClassW takes, and the window's release.
    /// </summary>
    internal sealed partial class CustomWindow
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public IntPtr lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszMenuName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszClassName;
        }

        /// <summary>
        /// Destroys the window and unregisters its class, once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }
            if (WindowHandle != IntPtr.Zero)
            {
                DestroyWindow(WindowHandle);
                WindowHandle = IntPtr.Zero;
            }
            UnregisterClass(_className, IntPtr.Zero);
            _isDisposed = true;
        }
    }
}
