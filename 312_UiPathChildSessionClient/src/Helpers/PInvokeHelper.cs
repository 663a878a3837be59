using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace UiPath.ChildSession.Client.Helpers
{
    /// <summary>
    /// The Win32 calls of the session windows and of the desktop preview.
    /// </summary>
    internal static class PInvokeHelper
    {
        private const int HTCLIENT = 1;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;

        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public Rectangle ToRectangle() => Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }

        public delegate bool EnumWindowsProc(IntPtr windowHandle, IntPtr lParam);

        /// <summary>
        /// Screen point of a mouse message: signed low and high words of lParam.
        /// </summary>
        public static Point PointFromLParam(IntPtr lParam)
        {
            var value = lParam.ToInt64();
            return new Point((short)(value & 0xFFFF), (short)((value >> 16) & 0xFFFF));
        }

        /// <summary>
        /// The resize edge or corner for a point within frameWidth of the client edges, else the
        /// client area.
        /// </summary>
        public static IntPtr ComputeHitTestResult(Point point, Size clientSize, int frameWidth)
        {
            var left = point.X <= frameWidth;
            var right = point.X >= clientSize.Width - frameWidth;
            var top = point.Y <= frameWidth;
            var bottom = point.Y >= clientSize.Height - frameWidth;
            int result;
            if (top && left) result = HTTOPLEFT;
            else if (top && right) result = HTTOPRIGHT;
            else if (bottom && left) result = HTBOTTOMLEFT;
            else if (bottom && right) result = HTBOTTOMRIGHT;
            else if (left) result = HTLEFT;
            else if (right) result = HTRIGHT;
            else if (top) result = HTTOP;
            else if (bottom) result = HTBOTTOM;
            else result = HTCLIENT;
            return (IntPtr)result;
        }

        public static Rect RectFromLParam(IntPtr lParam) => Marshal.PtrToStructure<Rect>(lParam);

        public static void RectToLParam(Rect rect, IntPtr lParam) => Marshal.StructureToPtr(rect, lParam, false);

        public static IntPtr GetWindowLongPtr(IntPtr windowHandle, int index) =>
            IntPtr.Size == 8 ? GetWindowLongPtr64(windowHandle, index) : new IntPtr(GetWindowLong32(windowHandle, index));

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr windowHandle, int index);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr windowHandle, int index);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr windowHandle);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr windowHandle);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr windowHandle, out Rect rect);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PrintWindow(IntPtr windowHandle, IntPtr hdc, uint flags);

        [DllImport("user32.dll")]
        public static extern uint GetDpiForWindow(IntPtr windowHandle);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr windowHandle, uint flags);

        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr monitor, int dpiType, out uint dpiX, out uint dpiY);

        [DllImport("dwmapi.dll")]
        public static extern int DwmGetWindowAttribute(IntPtr windowHandle, int attribute, out Rect value, int size);

        /// <summary>
        /// Lists the top-level windows of a desktop (IntPtr.Zero: the calling thread's) from the
        /// front to the back.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool EnumDesktopWindows(IntPtr desktop, EnumWindowsProc callback, IntPtr lParam);
    }
}
