using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using UiPath.Studio.Activities.Api;

namespace UiPath.Shared.Activities.Design.Utils
{
    /// <summary>
    /// The studio's main window, for the designers' dialogs and for the windows they open beside it: the
    /// studio's window operations give it where the host offers them, else the process's main window.
    /// </summary>
    internal static class WindowHelper
    {
        private static IWorkflowDesignApi s_api;

        public static void Initialize(IWorkflowDesignApi api)
        {
            s_api = api;
        }

        /// <summary>The studio's main window; IntPtr.Zero when none is found.</summary>
        public static IntPtr FindMainWindow()
        {
            if (s_api?.HasFeature("WindowOperationsV1") == true && s_api.WindowOperations != null)
            {
                var handle = s_api.WindowOperations.GetMainWindowHandle();
                if (handle != IntPtr.Zero)
                {
                    return handle;
                }
            }

            return FindMainWindowInCurrentProcess();
        }

        /// <summary>The main window of this process; IntPtr.Zero when it has none (or it can't be read).</summary>
        public static IntPtr FindMainWindowInCurrentProcess()
        {
            try
            {
                using (var process = Process.GetCurrentProcess())
                {
                    return process.MainWindowHandle;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return IntPtr.Zero;
            }
        }

        /// <summary>The main window's bounds on the screen; null when there is no main window.</summary>
        public static Rect? FindMainWindowRect()
        {
            var handle = FindMainWindow();
            if (handle == IntPtr.Zero || !GetWindowRect(handle, out var rect))
            {
                return null;
            }

            return new Rect(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
        }

        /// <summary>Makes the studio's main window the dialog's owner (a dialog opened at CenterOwner needs one).</summary>
        public static void SetMainWindowAsOwner(Window window)
        {
            new WindowInteropHelper(window).Owner = FindMainWindow();
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hWnd, out NativeRect rect);
    }
}
