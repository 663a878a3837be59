using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>Helpers over a WPF window's native window.</summary>
    public static class WindowUtils
    {
        private const uint FlashAll = 3;
        private const uint FlashUntilForeground = 12;

        /// <summary>Flashes the window's caption and taskbar button until the window comes to the front.</summary>
        public static void FlashWindow(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }

            var info = new FlashWindowInfo
            {
                Size = (uint)Marshal.SizeOf(typeof(FlashWindowInfo)),
                Handle = handle,
                Flags = FlashAll | FlashUntilForeground,
                Count = uint.MaxValue,
                Timeout = 0
            };
            FlashWindowEx(ref info);
        }

        /// <summary>
        /// Shows the window as a dialog centred on the application's main window (its owner), or where
        /// the window itself says when there is no other main window to centre on.
        /// </summary>
        public static bool? ShowDialogCenteredOnMainWindow(Window window)
        {
            if (window.SetMainWindowAsOwner())
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            return window.ShowDialog();
        }

        /// <summary>
        /// Makes the application's main window the window's owner when there is another, loaded one; false when
        /// there is none.
        /// </summary>
        public static bool SetMainWindowAsOwner(this Window window)
        {
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && !ReferenceEquals(mainWindow, window) && mainWindow.IsLoaded)
            {
                window.Owner = mainWindow;
                return true;
            }

            return false;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FlashWindowInfo info);

        [StructLayout(LayoutKind.Sequential)]
        private struct FlashWindowInfo
        {
            public uint Size;
            public IntPtr Handle;
            public uint Flags;
            public uint Count;
            public uint Timeout;
        }
    }
}
