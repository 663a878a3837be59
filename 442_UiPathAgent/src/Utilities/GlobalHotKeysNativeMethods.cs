/*
 * Imports the Win32 calls that register and unregister a system-wide hot key, identified by a
 * window handle and an integer id.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace UiPath.Agent.Utilities
{
    internal static class GlobalHotKeysNativeMethods
    {
        /// <summary>
        /// SetLastError lets callers read the Win32 error code through Marshal.GetLastWin32Error
        /// when registration fails.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool RegisterHotKey(IntPtr hWnd, int id, ModifierKeys fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
