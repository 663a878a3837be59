/*
 * Provides Win32 helpers for the current process's main window. They read its size and convert it
 * from device pixels to WPF units, bring a window to the front, and give a WPF window that main
 * window as its owner.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Windows;

namespace UiPath.TorvaVio.WPF.Processes
{
    internal static class ProcessUtils
    {
        public static void GetCurrentProcessWindowSizeScaled(out double width, out double height, Visual visual)
        {
            Check.NotNull(visual, nameof(visual));

            GetCurrentProcessWindowSize(out int intWidth, out int intHeight);
            // TransformToDevice holds the DPI scale, and dividing by it converts device pixels to
            // device-independent units. Example: 1920 pixels at 150% scaling gives M11 = 1.5 and a
            // width of 1280. PresentationSource.FromVisual is null for a visual that is not shown
            // in a window, so the visual must be displayed.
            var matrix = PresentationSource.FromVisual(visual).CompositionTarget.TransformToDevice;
            width = (intWidth / matrix.M11);
            height = (intHeight / matrix.M22);
        }

        public static void BringWindowToFront(IntPtr hWnd)
        {
            if (WindowInterop.SetForegroundWindow(hWnd) != 0)
            {
                Trace.TraceError(string.Format("Error bringing windows {0} to the front!", hWnd.ToInt64()));
            }
        }

        private static void GetCurrentProcessWindowSize(out int width, out int height)
        {
            IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;

            var rect = new WindowInterop.RECT();
            WindowInterop.GetWindowRect(hWnd, ref rect);

            // Width and height are edge differences in device pixels; for example, left 100 and
            // right 1380 give a width of 1280.
            height = rect.bottom - rect.top;
            width = rect.right - rect.left;
        }

        internal static bool TrySetWindowOwnerToProcessMainWindow(Window window)
        {
            try
            {
                var handleProcess = Process.GetCurrentProcess().MainWindowHandle;
                if (handleProcess == IntPtr.Zero)
                {
                    Trace.TraceError($"Failed setting window owner: {nameof(Process.MainWindowHandle)} was NULL");
                    return false;
                }

                // Setting WindowInteropHelper.Owner makes the Win32 main window the owner of the
                // WPF window. A zero handle or any exception is traced and returns false.
                var hwndSource = new WindowInteropHelper(window)
                {
                    Owner = handleProcess
                };
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError($"Failed setting window owner: {e}");
                return false;
            }
        }
    }
}
