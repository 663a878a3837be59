using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace UiPath.Callout
{
    /// <summary>
    /// Win32 settings of the callout window.
    /// </summary>
    public static class WindowHelper
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x80;

        /// <summary>
        /// Keeps the window out of the taskbar and of Alt+Tab.
        /// </summary>
        public static void MakeToolWindow(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);
        }

        /// <summary>
        /// The owner window keeps the callout above it and minimizes it with itself.
        /// </summary>
        public static void OwnWindow(Window window, IntPtr ownerWindowHandle)
        {
            new WindowInteropHelper(window).Owner = ownerWindowHandle;
        }

        /// <summary>
        /// Places the child window directly above the parent window in the z-order, without moving,
        /// sizing or activating either.
        /// </summary>
        public static void PositionWindowChildAboveParent(IntPtr parentWindowHandle, IntPtr childWindowHandle)
        {
            SetWindowPos(parentWindowHandle, childWindowHandle, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
        }

        private const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOACTIVATE = 0x10;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr windowHandle, IntPtr insertAfterHandle, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr windowHandle, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr windowHandle, int index, int newLong);
    }
}
