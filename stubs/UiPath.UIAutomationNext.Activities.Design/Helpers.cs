// Stand-in for helpers of the UI-automation designer library (see the csproj) that part 400 calls: the rendering of
// a selection result, rectangles and windows of WPF elements, the core library's elements as driver nodes, the
// recorder's Win32 window styles (through user32, which only Windows has) and the designer's activity model.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Window = System.Windows.Window;
using UiPath.Core;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.UIAutomationNext.Recorder.Contracts
{
    /// <summary>How an element is drawn after a selection result.</summary>
    public static class SelectionResultCodeExtensions
    {
        /// <summary>A found element is drawn as it is; another result shows as a warning (an error where it threw).</summary>
        public static ElementRendering GetElementRendering(this SelectionResultCode resultCode) => resultCode switch
        {
            SelectionResultCode.Success or SelectionResultCode.TargetFound => ElementRendering.Create(ElementRenderingType.Default),
            SelectionResultCode.Exception => ElementRendering.Create(ElementRenderingType.Invalid, resultCode.ToString()),
            _ => ElementRendering.Create(ElementRenderingType.Warning, resultCode.ToString()),
        };
    }
}

namespace UiPath.Shared.Recorder.Contracts
{
    /// <summary>Rectangles and windows of the recorder's elements.</summary>
    public static class RecorderElementExtensions
    {
        public static RectangleF ToRectangleF(this Rectangle rectangle) => rectangle;

        /// <summary>The window that holds the element, or null.</summary>
        public static Window GetWindow(this DependencyObject element)
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                if (current is Window window)
                {
                    return window;
                }
            }

            return null;
        }
    }
}

namespace UiPath.Core.Activities.Extensions
{
    /// <summary>The core library's elements as driver nodes.</summary>
    public static class UiElementExtensions
    {
        public static IUiNodeX ToNodeX(this UiElement element) => element is null ? null : new UiElementNode(element);

        /// <summary>A core library element as a driver node: it writes itself as its selector.</summary>
        private sealed class UiElementNode : IUiNodeX
        {
            private readonly UiElement _element;

            public UiElementNode(UiElement element)
            {
                _element = element;
            }

            public IUiNodeX AsDriver() => this;

            public string SerializeNode() => _element.Selector?.ToString();
        }
    }
}

namespace UiPath.Shared.Recorder.WindowsApi
{
    using UiPath.Shared.Recorder.Services.Contracts;

    /// <summary>The recorder's window styles, through user32 (Windows only).</summary>
    public class Win32Service : IWin32Service
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x80;
        private const int WS_EX_TRANSPARENT = 0x20;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOACTIVATE = 0x10;
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        public void AsToolWindow(IntPtr windowHandle, bool toolWindow) => SetExStyle(windowHandle, WS_EX_TOOLWINDOW, toolWindow);

        public void AsTransparentWindow(IntPtr windowHandle, bool transparent) => SetExStyle(windowHandle, WS_EX_TRANSPARENT, transparent);

        public void AsNoActivateWindow(IntPtr windowHandle, bool noActivate) => SetExStyle(windowHandle, WS_EX_NOACTIVATE, noActivate);

        public void AsTopMost(IntPtr windowHandle, bool topMost, bool noActivate)
            => SetWindowPos(windowHandle, topMost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | (noActivate ? SWP_NOACTIVATE : 0));

        public Rectangle GetWindowArea(IntPtr windowHandle)
            => GetWindowRect(windowHandle, out var rect) ? Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom) : Rectangle.Empty;

        public void SetWindowArea(IntPtr windowHandle, Rectangle area)
            => SetWindowPos(windowHandle, IntPtr.Zero, area.X, area.Y, area.Width, area.Height, SWP_NOACTIVATE);

        private static void SetExStyle(IntPtr windowHandle, int flag, bool on)
        {
            var style = GetWindowLong(windowHandle, GWL_EXSTYLE);
            SetWindowLong(windowHandle, GWL_EXSTYLE, on ? style | flag : style & ~flag);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Models
{
    /// <summary>An attribute of an activity, as the designer's models keep it: its name and value.</summary>
    public class ActivityAttribute
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
