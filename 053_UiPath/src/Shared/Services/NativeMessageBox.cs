using System;
using System.Runtime.InteropServices;

namespace UiPath.Shared.Services
{
    /// <summary>
    /// The system message box (user32's MessageBoxW), shown over the window <c>hWnd</c> when one is
    /// given.
    /// </summary>
    public static class NativeMessageBox
    {
        [Flags]
        public enum MessageBoxOptions : uint
        {
            Ok = 0x0,
            YesNo = 0x4,
            IconError = 0x10,
            IconQuestion = 0x20,
            TopMost = 0x40000,
        }

        public enum MessageBoxResult
        {
            None = 0,
            Ok = 1,
            Yes = 6,
            No = 7,
        }

        public static MessageBoxResult Show(string text, MessageBoxOptions options, string title, IntPtr? hWnd, bool topMost)
        {
            if (topMost)
            {
                options |= MessageBoxOptions.TopMost;
            }

            return (MessageBoxResult)MessageBoxW(hWnd ?? IntPtr.Zero, text, title ?? string.Empty, (uint)options);
        }

        public static void ShowError(string text, string title, IntPtr? hWnd)
            => Show(text, MessageBoxOptions.Ok | MessageBoxOptions.IconError, title, hWnd, true);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);
    }
}
