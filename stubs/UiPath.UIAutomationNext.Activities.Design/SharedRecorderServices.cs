// Stand-in for the shared recorder services of the UI-automation designer library (see the csproj): the window
// styles, the screens with their DPI that part 400's helper windows call. No window
// manager runs here: the host program hands in the implementations.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace UiPath.Shared.Recorder.Services.Contracts
{
    using UiPath.Shared.Recorder.Contracts;

    /// <summary>The window styles that the recorder's helper windows use.</summary>
    public interface IWin32Service
    {
        void AsToolWindow(System.IntPtr windowHandle, bool toolWindow);

        void AsTransparentWindow(System.IntPtr windowHandle, bool transparent);

        void AsNoActivateWindow(System.IntPtr windowHandle, bool noActivate);

        void AsTopMost(System.IntPtr windowHandle, bool topMost, bool noActivate);

        Rectangle GetWindowArea(System.IntPtr windowHandle);

        void SetWindowArea(System.IntPtr windowHandle, Rectangle area);
    }

    /// <summary>How a process scales with the DPI of the screens.</summary>
    public enum DpiAwareness
    {
        Unaware,
        SystemAware,
        PerMonitorAware,
        PerMonitorAwareV2
    }

    /// <summary>The screens and their DPI.</summary>
    public interface IUiDpiService
    {
        /// <summary>Sets the thread's DPI awareness; disposing the result sets back the one it had.</summary>
        IDisposable ChangeDpiAwareness(DpiAwareness awareness);

        IEnumerable<IScreenInfo> GetScreenInfos();

        /// <summary>The screen that holds the window (or the point, when given).</summary>
        IScreenInfo ScreenFromWindow(System.IntPtr windowHandle, Point? point);
    }

}

namespace UiPath.Shared.Recorder.Contracts
{
    using System.Drawing;

    /// <summary>One screen: its working area in system-aware and per-monitor-aware pixels, and its scale.</summary>
    public interface IScreenInfo
    {
        Rectangle SystemAwareWorkingArea { get; }

        Rectangle PerMonitorAwareWorkingArea { get; }

        /// <summary>The whole screen in per-monitor-aware pixels.</summary>
        RectangleF PerMonitorAwareBounds { get; }

        double DpiFactor { get; }
    }
}
