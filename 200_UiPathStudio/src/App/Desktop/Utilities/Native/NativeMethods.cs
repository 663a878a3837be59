using System;
using System.Runtime.InteropServices;

namespace UiPath.Studio.App.Desktop.Utilities.Native
{
    /// <summary>The native window calls that the desktop views make.</summary>
    public static class NativeMethods
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);
    }

    /// <summary>The ShowWindow commands that the desktop views use.</summary>
    public enum ShowWindowCommands
    {
        Minimize = 6,
        Restore = 9
    }
}
