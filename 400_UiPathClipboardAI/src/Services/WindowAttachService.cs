using System.Collections.Concurrent;
using System.Drawing;
using System.Runtime.InteropServices;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Places the program's helper windows on a UI node: an application overlay (Application) takes the node's area (or
/// the area given), other windows keep their size and go to the area's top left corner. With NeverAttach the window
/// is placed once; with Application or WeakAttachUpdateRectangle it follows the area while the window
/// is visible and the node valid (checked four times a second), and a later attach of the same window replaces the
/// earlier one.
/// </summary>
internal class WindowAttachService : IWindowAttachService
{
    private static readonly TimeSpan s_followInterval = TimeSpan.FromMilliseconds(250);

    private readonly IDriverService _driverService;
    private readonly ConcurrentDictionary<IntPtr, Timer> _followers = new();

    public WindowAttachService(IDriverService driverService)
    {
        _driverService = driverService;
    }

    public Task<bool> AttachNodeAsync(IntPtr windowHandle, IUiNodeX node, Rectangle? area, AttachNodeMode mode)
    {
        StopFollowing(windowHandle);
        if (windowHandle == IntPtr.Zero || node == null || !_driverService.IsValid(node))
        {
            return Task.FromResult(false);
        }

        var bounds = area ?? _driverService.GetPosition(node, false, true);
        if (bounds.IsEmpty)
        {
            return Task.FromResult(false);
        }

        var resize = mode == AttachNodeMode.Application;
        Place(windowHandle, bounds, resize);
        if (mode != AttachNodeMode.NeverAttach)
        {
            Follow(windowHandle, node, area, bounds, resize);
        }

        return Task.FromResult(true);
    }

    /// <summary>Puts the window at the top middle of the working area of the screen under the mouse.</summary>
    public void AttachToActiveScreen(IntPtr windowHandle)
    {
        StopFollowing(windowHandle);
        if (windowHandle == IntPtr.Zero || !NativeMethods.GetWindowRect(windowHandle, out var rect))
        {
            return;
        }

        var screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;
        var width = rect.Right - rect.Left;
        NativeMethods.SetWindowPos(windowHandle, IntPtr.Zero, screen.Left + (screen.Width - width) / 2, screen.Top, 0, 0,
            NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE);
    }

    private void Follow(IntPtr windowHandle, IUiNodeX node, Rectangle? area, Rectangle placed, bool resize)
    {
        var last = placed;
        var timer = new Timer(_ =>
        {
            if (!NativeMethods.IsWindowVisible(windowHandle) || !_driverService.IsValid(node))
            {
                StopFollowing(windowHandle);
                return;
            }

            // A given area moves with the node by as much as the node moved.
            var nodeBounds = _driverService.GetPosition(node, false, true);
            var bounds = area.HasValue ? new Rectangle(area.Value.X + nodeBounds.X - placed.X, area.Value.Y + nodeBounds.Y - placed.Y, area.Value.Width, area.Value.Height) : nodeBounds;
            if (!bounds.IsEmpty && bounds != last)
            {
                last = bounds;
                Place(windowHandle, bounds, resize);
            }
        }, null, s_followInterval, s_followInterval);
        _followers[windowHandle] = timer;
    }

    private void StopFollowing(IntPtr windowHandle)
    {
        if (_followers.TryRemove(windowHandle, out var timer))
        {
            timer.Dispose();
        }
    }

    private static void Place(IntPtr windowHandle, Rectangle bounds, bool resize) =>
        NativeMethods.SetWindowPos(windowHandle, IntPtr.Zero, bounds.X, bounds.Y, bounds.Width, bounds.Height,
            NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE | (resize ? 0 : NativeMethods.SWP_NOSIZE));

    private static class NativeMethods
    {
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_NOACTIVATE = 0x0010;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);
    }
}
