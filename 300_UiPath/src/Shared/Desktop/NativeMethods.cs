using System;
using System.Runtime.InteropServices;

namespace UiPath.Shared.Desktop
{
    /// <summary>
    /// The user32 window calls that the Office libraries make on their applications' windows (Windows only).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Which ancestor GetAncestor returns.
        /// </summary>
        internal enum Ga : uint
        {
            GaParent = 1,
            GaRoot = 2,
            GaRootOwner = 3,
        }

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int GetWindowThreadProcessId(IntPtr hWnd, out int processId);

        internal static int GetWindowThreadProcessId(int hWnd, out int processId)
            => GetWindowThreadProcessId(new IntPtr(hWnd), out processId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetAncestor(IntPtr hWnd, Ga gaFlags);
    }
}
