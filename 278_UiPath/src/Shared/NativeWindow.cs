using System;
using System.Diagnostics;

namespace UiPath.Shared
{
    internal static class NativeWindow
    {
        /// <summary>The handle of this program's main window (zero when it has none).</summary>
        public static IntPtr CurrentWindowHandle()
        {
            using (var process = Process.GetCurrentProcess())
            {
                return process.MainWindowHandle;
            }
        }
    }
}
