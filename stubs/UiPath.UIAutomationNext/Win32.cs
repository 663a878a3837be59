// Stand-in for the Win32 window contract of the maker's UI-automation library (no Win32 on this machine): the
// window handle calls, the low-level hook types and the global shortcut and clipboard listener registrations that
// part 400 makes through it; the host hands in the implementation.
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
