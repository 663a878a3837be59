/*
 * Reads the cursor position and finds a process's main window handle, reusing one MainWindowFinder
 * per process id across calls.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;

using UiPath.MobileAutomation.Win32;

namespace UiPath.MobileAutomation.Activities.Design.Helpers
{
    public static class Win32Helper
    {
        private static readonly ConcurrentDictionary<int, Lazy<MainWindowFinder>> s_cacheProcessMainWindow =
            new ConcurrentDictionary<int, Lazy<MainWindowFinder>>();

        public static Point GetMousePosition()
        {
            var point = new Win32Point();
            NativeMethods.GetCursorPos(ref point);

            return new Point(point.X, point.Y);
        }

        public static IntPtr GetMainWindowHandle(System.Diagnostics.Process process)
        {
            // Lazy makes the finder built once per id even when concurrent GetOrAdd calls run the
            // factory twice; GetMainWindow itself still runs on every call.
            return s_cacheProcessMainWindow.GetOrAdd(process.Id, id =>
                    new Lazy<MainWindowFinder>(() => new MainWindowFinder(id)))
                .Value.GetMainWindow();
        }
    }
}
