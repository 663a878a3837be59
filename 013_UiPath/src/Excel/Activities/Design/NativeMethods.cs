using System;
using System.Runtime.InteropServices;

namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// The Windows calls of the designers: finding the studio's main window among the process's top-level
    /// windows, minimizing and restoring it, and the system question box over it.
    /// </summary>
    internal static class NativeMethods
    {
        public const int GW_OWNER = 4;
        public const int GWL_STYLE = -16;

        public delegate bool EnumThreadWindowsCallback(IntPtr hWnd, IntPtr lParam);

        [Flags]
        public enum MessageBoxOptions : uint
        {
            YesNo = 0x4,
            IconQuestion = 0x20,
            Topmost = 0x40000
        }

        public enum MessageBoxResult
        {
            Yes = 6,
            No = 7
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumThreadWindowsCallback callback, IntPtr extraData);

        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(HandleRef handle, out int processId);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(HandleRef hWnd, int uCmd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(HandleRef hWnd, int nIndex);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "MessageBoxW")]
        public static extern MessageBoxResult MessageBox(IntPtr hWnd, string text, string caption, MessageBoxOptions options);
    }

    /// <summary>The ShowWindow commands that the designers use.</summary>
    internal enum ShowWindowCommands
    {
        Minimize = 6,
        Restore = 9
    }
}
