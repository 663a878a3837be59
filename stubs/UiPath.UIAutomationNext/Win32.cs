// Stand-in for the Win32 window contract of the maker's UI-automation library (no Win32 on this machine): the
// window handle calls, the low-level hook types and the global shortcut and clipboard listener registrations that
// part 400 makes through it, with their implementation over user32 (Windows only).
using System;
using System.Drawing;

namespace UiPath.UIAutomationNext.Win32
{
    /// <summary>The Windows hook kinds that part 400 installs (the values are the SetWindowsHookEx ids).</summary>
    public enum HookType
    {
        WH_KEYBOARD_LL = 13,
        WH_MOUSE_LL = 14,
    }

    /// <summary>The mouse messages that a low-level mouse hook receives as its wParam.</summary>
    public enum HookEventType
    {
        WM_MOUSEMOVE = 0x0200,
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONUP = 0x0205,
        WM_MBUTTONDOWN = 0x0207,
        WM_MBUTTONUP = 0x0208,
        WM_MOUSEWHEEL = 0x020A,
    }

    /// <summary>A point of the screen, as Win32 gives it.</summary>
    public struct POINT
    {
        public int X;
        public int Y;

        public Point ToPoint() => new Point(X, Y);
    }

    /// <summary>What a low-level mouse hook receives in its lParam (MSLLHOOKSTRUCT).</summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct MouseLLHookStruct
    {
        public POINT CursorPosition;
        public uint MouseData;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }

    /// <summary>A hook procedure: the hook code and the message's parameters.</summary>
    public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);
}

namespace UiPath.UIAutomationNext.Contracts
{
    using UiPath.UIAutomationNext.Win32;

    /// <summary>Win32 calls on top-level windows, hooks, global shortcuts and the clipboard listener.</summary>
    public interface IWin32Service
    {
        IntPtr SetWindowHook(HookType hookType, HookProc hookProc);

        bool UnhookWindowsHook(IntPtr hook);

        IntPtr CallNextHook(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        void SetWindowPosition(IntPtr windowHandle, Point position);

        Rectangle GetWindowArea(IntPtr windowHandle);

        void SetWindowArea(IntPtr windowHandle, Rectangle area);

        void SetTopMost(IntPtr windowHandle, bool topMost);

        void AsTopMost(IntPtr windowHandle, bool topMost, bool noActivate);

        void AsToolWindow(IntPtr windowHandle, bool toolWindow);

        bool IsVisible(IntPtr windowHandle);

        bool IsMinimized(IntPtr windowHandle);

        bool RegisterGlobalShortcut(IntPtr windowHandle, int id, uint modifiers, uint key);

        bool RemoveGlobalShortcut(IntPtr windowHandle, int id);

        bool AddClipboardListener(IntPtr windowHandle);

        bool RemoveClipboardListener(IntPtr windowHandle);
    }
}

namespace UiPath.UIAutomationNext.Win32
{
    using System.Runtime.InteropServices;
    using UiPath.UIAutomationNext.Contracts;

    /// <summary>The Win32 calls, through user32 (Windows only).</summary>
    public class Win32Service : IWin32Service
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x80;
        private const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOZORDER = 0x4, SWP_NOACTIVATE = 0x10;
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        public IntPtr SetWindowHook(HookType hookType, HookProc hookProc) => SetWindowsHookEx((int)hookType, hookProc, GetModuleHandle(null), 0);

        public bool UnhookWindowsHook(IntPtr hook) => UnhookWindowsHookEx(hook);

        public IntPtr CallNextHook(IntPtr hook, int code, IntPtr wParam, IntPtr lParam) => CallNextHookEx(hook, code, wParam, lParam);

        public void SetWindowPosition(IntPtr windowHandle, Point position)
            => SetWindowPos(windowHandle, IntPtr.Zero, position.X, position.Y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);

        public Rectangle GetWindowArea(IntPtr windowHandle)
            => GetWindowRect(windowHandle, out var rect) ? Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom) : Rectangle.Empty;

        public void SetWindowArea(IntPtr windowHandle, Rectangle area)
            => SetWindowPos(windowHandle, IntPtr.Zero, area.X, area.Y, area.Width, area.Height, SWP_NOZORDER | SWP_NOACTIVATE);

        public void SetTopMost(IntPtr windowHandle, bool topMost) => AsTopMost(windowHandle, topMost, false);

        public void AsTopMost(IntPtr windowHandle, bool topMost, bool noActivate)
            => SetWindowPos(windowHandle, topMost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | (noActivate ? SWP_NOACTIVATE : 0));

        public void AsToolWindow(IntPtr windowHandle, bool toolWindow)
        {
            var style = GetWindowLong(windowHandle, GWL_EXSTYLE);
            SetWindowLong(windowHandle, GWL_EXSTYLE, toolWindow ? style | WS_EX_TOOLWINDOW : style & ~WS_EX_TOOLWINDOW);
        }

        public bool IsVisible(IntPtr windowHandle) => IsWindowVisible(windowHandle);

        public bool IsMinimized(IntPtr windowHandle) => IsIconic(windowHandle);

        public bool RegisterGlobalShortcut(IntPtr windowHandle, int id, uint modifiers, uint key) => RegisterHotKey(windowHandle, id, modifiers, key);

        public bool RemoveGlobalShortcut(IntPtr windowHandle, int id) => UnregisterHotKey(windowHandle, id);

        public bool AddClipboardListener(IntPtr windowHandle) => AddClipboardFormatListener(windowHandle);

        public bool RemoveClipboardListener(IntPtr windowHandle) => RemoveClipboardFormatListener(windowHandle);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetModuleHandle(string moduleName);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32.dll")]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern bool RemoveClipboardFormatListener(IntPtr hwnd);
    }
}
