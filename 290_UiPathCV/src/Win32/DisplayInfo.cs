/*
 * Win32 constants for window styles, show commands, the owner relation and the DWM extended frame
 * bounds, plus the DPI service contracts. IUiDpiService switches DPI awareness through a
 * disposable scope and converts rectangles between per-monitor and system DPI coordinates for a
 * given monitor DPI. IDpiAwarenessScope has an IsValid check and lists the screens seen while the
 * scope is open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UiPath.CV.Win32
{
    internal enum GetWindowLong
    {
        /// <summary>
        /// GWL_STYLE index for GetWindowLong.
        /// </summary>
        Style = -16
    }

    [Flags]
    internal enum WindowStyle : uint
    {
        Child = 0x40000000,
        Popup = 0x80000000,
    }

    internal enum ShowWindowCommands
    {
        Hide = 0,
        Normal = 1,
        ShowMinimized = 2,
        Maximize = 3,
        Minimize = 6,
        Restore = 9
    }

    internal enum GetWindowParameter
    {
        /// <summary>
        /// GW_OWNER for GetWindow.
        /// </summary>
        Owner = 4
    }

    internal enum DwmWindowAttribute
    {
        /// <summary>
        /// Asks DwmGetWindowAttribute for the window bounds including the drop shadow area.
        /// </summary>
        DWMWA_EXTENDED_FRAME_BOUNDS = 9
    }
}

namespace UiPath.CV.Services
{
    public interface IUiDpiService
    {
        IDpiAwarenessScope ChangeDpiAwareness(DpiAwareness awareness);

        Rectangle PerMonitorToSystem(Rectangle region, double monitorDpi);

        Rectangle SystemToPerMonitor(Rectangle region, double monitorDpi);
    }

    public interface IDpiAwarenessScope : IDisposable
    {
        bool IsValid { get; }

        Screen[] GetScreens();
    }
}
