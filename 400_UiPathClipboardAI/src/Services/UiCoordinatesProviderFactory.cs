using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.Shared.Recorder.Services.Contracts;
using UiPath.Shared.Recorder.WindowsApi;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class UiCoordinatesProviderFactory : IUiCoordinatesProviderFactory
{
    private readonly IUiDpiService _uiDpiService;
    private readonly IWin32Service _win32Service;
    private readonly IWindowPositionService _windowPositionService;

    public UiCoordinatesProviderFactory(IUiDpiService uiDpiService, IWin32Service win32Service, IWindowPositionService windowPositionService)
    {
        _uiDpiService = uiDpiService;
        _win32Service = win32Service;
        _windowPositionService = windowPositionService;
    }

    /// <summary>
    /// Each call returns a new provider bound to the given window; the shared services are passed
    /// through unchanged.
    /// </summary>
    public IUiCoordinatesProvider Create(IWindow window)
    {
        return new UiCoordinatesProvider(_uiDpiService, _win32Service, _windowPositionService, window);
    }
}

internal class UiCoordinatesProvider : IUiCoordinatesProvider
{
    private readonly IUiDpiService _uiDpiService;
    private readonly IWin32Service _win32Service;
    private readonly IWindowPositionService _windowPositionService;
    private readonly IWindow _window;

    public UiCoordinatesProvider(IUiDpiService uiDpiService,
        IWin32Service win32Service,
        IWindowPositionService windowPositionService,
        IWindow window)
    {
        _uiDpiService = uiDpiService;
        _win32Service = win32Service;
        _windowPositionService = windowPositionService;
        _window = window;
    }

    /// <summary>
    /// This is needed only for the Window class of WPF. It returns the current screen area excluding the system docked areas.
    /// </summary>
    public System.Drawing.Rectangle? GetWpfScreenArea()
    {
        var screenInfo = GetScreenInfo();
        if (screenInfo == null)
        {
            return null;
        }

        // convert relevant corner points and build the reat (in WPF coordinates)
        var bounds = screenInfo.SystemAwareWorkingArea;
        // The working area is in device pixels; both corners are converted and the rectangle is
        // rebuilt from them, so width and height are scaled too.
        var topLeft = ConvertToWpfCoordinates(new Point(bounds.X, bounds.Y));
        var bottomRight = ConvertToWpfCoordinates(new Point(bounds.X + bounds.Width, bounds.Y + bounds.Height));
        // Casting truncates fractional WPF coordinates rather than rounding them.
        return new System.Drawing.Rectangle((int)topLeft.X, (int)topLeft.Y, (int)(bottomRight.X - topLeft.X), (int)(bottomRight.Y - topLeft.Y));
    }

    public IScreenInfo GetScreenInfo()
    {
        // EnsureHandle makes sure a native handle exists, so this works before the window has been
        // shown.
        return _uiDpiService.ScreenFromWindow(_window.EnsureHandle(), null);
    }

    public IEnumerable<IScreenInfo> GetScreenInfos()
    {
        return _uiDpiService.GetScreenInfos();
    }

    public System.Drawing.Rectangle GetWindowArea()
    {
        return _win32Service.GetWindowArea(_window.EnsureHandle());
    }

    public void SetWindowArea(System.Drawing.Rectangle area)
    {
        // We need Per-Monitor aware here, both for window area read and write. Otherwise (DPI unaware in read
        // and Per-Monitor in write) the position of the intermediary window will grow over time and the window
        // will wander away.
        using (UsePerMonitorAwareness())
        {
            // Reading and writing under the same awareness keeps both in one coordinate space;
            // skipping an unchanged area avoids a redundant native resize.
            var oldArea = GetWindowArea();
            if (oldArea.Equals(area))
            {
                return;
            }

            _win32Service.SetWindowArea(_window.EnsureHandle(), area);
        }
    }

    public IDisposable UsePerMonitorAwareness()
    {
        return _uiDpiService.ChangeDpiAwareness(DpiAwareness.PerMonitorAwareV2);
    }

    /// <summary>
    /// This function returns the window area calculated as:
    /// 1. xPosition => the screen x Position
    /// 2. yPosition => the window Top Position - (heightOffset / 2)
    /// if yPosition is lower than the screen y Position then set it to the screen y Position
    /// if yPosition plus the window Height is higher than the screen y Max Position then subtract the overflow
    /// 3 width => the screen width
    /// 4. height => the window Height + heightOffset (heightOffset is capped so the height does not exceed the screen height)
    /// </summary>
    public System.Drawing.Rectangle? GetWindowArea(double heightOffset)
    {
        var screen = GetWpfScreenArea();

        if (screen == null)
        {
            return null;
        }
        var screenMinYPosition = screen.Value.Y;
        var screenHeight = screen.Value.Height;

        // Caps the offset so the resulting height never exceeds the screen height; a window
        // already taller than the screen makes the offset negative and shrinks it to screen
        // height.
        if (heightOffset + _window.Height > screenHeight)
        {
            heightOffset = screenHeight - _window.Height;
        }

        var windowHeight = _window.Height + heightOffset;
        // Half the offset goes above the window, so growth is centred on the current top. Example:
        // Top 300, offset 100 gives Y 250 and height Height + 100.
        var windowYPosition = _window.Top - heightOffset / 2;

        if (windowYPosition < screenMinYPosition)
        {
            windowYPosition = screenMinYPosition;
        }
        else
        {
            // Amount the bottom edge passes the screen bottom; e.g. screen Y 0, height 1000,
            // window Y 900, height 200 gives 100, moving Y up to 800.
            var yMaxOverflow = windowYPosition - screenMinYPosition + windowHeight - screenHeight;
            if (yMaxOverflow > 0)
            {
                windowYPosition -= yMaxOverflow;
            }
        }

        return new System.Drawing.Rectangle(screen.Value.X, (int)Math.Round(windowYPosition), screen.Value.Width, (int)Math.Round(windowHeight));
    }

    /// <summary>
    /// Returns a Win32 window area for a window of the given dimensions. This method is meant for scenarios where the physical WindowPane does not exist anymore (i.e. was removed from Recorder) but
    /// there is still a placeholder that needs positioning. Therefore, the actual/physical window area is not accurate at this point.
    /// </summary>
    /// <param name="transparentLeftMargin">The width of the left/unaccounted margin in (unscaled, device-independent pixels).</param>
    /// <param name="transparentRightMargin">The width of the right/unaccounted margin in (unscaled, device-independent pixels).</param>
    /// <param name="expandDirection">The expand direction.</param>
    /// <returns>The default, non-expanded area for the given window dimensions.</returns>
    public System.Drawing.Rectangle GetWindowPositionInScreenBounds(
        int transparentLeftMargin,
        int transparentRightMargin,
        ExpandDirection expandDirection)
    {
        // Screen list is read before awareness changes; the bounds used below are the
        // per-monitor-aware ones.
        var screenInfos = GetScreenInfos();
        using (UsePerMonitorAwareness())
        {
            var currentScreenInfo = GetScreenInfo();
            // Margins arrive in device-independent pixels and are scaled by the current screen's
            // DPI factor; e.g. 10 at factor 1.5 becomes 15.
            var transparentLeftScaledMargin = (int)(transparentLeftMargin * currentScreenInfo.DpiFactor);
            var transparentRightScaledMargin = (int)(transparentRightMargin * currentScreenInfo.DpiFactor);

            var windowArea = GetWindowArea();
            var visibleWindowArea = new System.Drawing.Rectangle(windowArea.X + transparentLeftScaledMargin,
                windowArea.Y,
                windowArea.Width - transparentLeftScaledMargin - transparentRightScaledMargin,
                windowArea.Height);

            // Looks for a screen holding the whole top edge of the visible part (a 1-pixel-high
            // strip), ignoring transparent margins.
            var containingScreenInfo = screenInfos.FirstOrDefault(s => s.PerMonitorAwareBounds.Contains(new System.Drawing.RectangleF { X = visibleWindowArea.X, Y = visibleWindowArea.Y, Width = visibleWindowArea.Width, Height = 1 }));

            var visibleExpandedWindowArea = GetVisibleExpandedWindowArea(windowArea, transparentLeftScaledMargin, transparentRightScaledMargin, expandDirection);
            if (containingScreenInfo != null)
            {
                var finalLocationForVisibleWindowArea = _windowPositionService.GetWindowPositionInScreenBounds(containingScreenInfo.PerMonitorAwareWorkingArea, visibleExpandedWindowArea.Location, visibleExpandedWindowArea);
                visibleExpandedWindowArea.Location = finalLocationForVisibleWindowArea;
                return GetActualWindowArea(visibleExpandedWindowArea, transparentLeftScaledMargin, transparentRightScaledMargin, expandDirection);
            }

            // When no screen holds the whole top edge, the anchor corner is checked instead:
            // top-left when expanding left, top-right otherwise. If even that is off-screen, the
            // window is clamped into the current screen.
            if ((expandDirection == ExpandDirection.Left ?
                screenInfos.FirstOrDefault(s => s.PerMonitorAwareBounds.Contains(visibleWindowArea.Location)) :
                screenInfos.FirstOrDefault(s => s.PerMonitorAwareBounds.Contains(System.Drawing.RectangleExtensions.TopRight(visibleWindowArea)))) == null)
            {
                var finalLocationForVisibleWindowArea = _windowPositionService.GetWindowPositionInScreenBounds(currentScreenInfo.PerMonitorAwareWorkingArea, visibleExpandedWindowArea.Location, visibleExpandedWindowArea);
                visibleExpandedWindowArea.Location = finalLocationForVisibleWindowArea;
                return GetActualWindowArea(visibleExpandedWindowArea, transparentLeftScaledMargin, transparentRightScaledMargin, expandDirection);
            }

            // Anchor corner is on a screen but the window straddles screens; only the bottom is
            // kept within the current working area, horizontal position is left as is.
            if (windowArea.Y + windowArea.Height > currentScreenInfo.PerMonitorAwareWorkingArea.Bottom)
            {
                visibleExpandedWindowArea.Y = currentScreenInfo.PerMonitorAwareWorkingArea.Bottom - windowArea.Height;
            }
            return GetActualWindowArea(visibleExpandedWindowArea, transparentLeftScaledMargin, transparentRightScaledMargin, expandDirection);
        }
    }

    /// <summary>
    /// Expanding left keeps the left transparent margin and drops the right one; otherwise the
    /// reverse. GetActualWindowArea undoes exactly this, so the two must stay symmetric.
    /// </summary>
    private static System.Drawing.Rectangle GetVisibleExpandedWindowArea(System.Drawing.Rectangle windowArea, int leftScaledMargin, int rightScaledMargin, ExpandDirection expandDirection)
    {
        return expandDirection == ExpandDirection.Left ?
                new System.Drawing.Rectangle(windowArea.X, windowArea.Y, windowArea.Width - rightScaledMargin, windowArea.Height) :
                new System.Drawing.Rectangle(windowArea.X + leftScaledMargin, windowArea.Y, windowArea.Width - leftScaledMargin, windowArea.Height);
    }

    private static System.Drawing.Rectangle GetActualWindowArea(System.Drawing.Rectangle visibleExpandedWindowArea, int leftScaledMargin, int rightScaledMargin, ExpandDirection expandDirection)
    {
        return expandDirection == ExpandDirection.Left ?
                new System.Drawing.Rectangle(visibleExpandedWindowArea.X, visibleExpandedWindowArea.Y, visibleExpandedWindowArea.Width + rightScaledMargin, visibleExpandedWindowArea.Height) :
            new System.Drawing.Rectangle(visibleExpandedWindowArea.X - leftScaledMargin, visibleExpandedWindowArea.Y, visibleExpandedWindowArea.Width + leftScaledMargin, visibleExpandedWindowArea.Height);
    }

    /// <summary>
    /// Converts a logical size/position from DIPs to WPF absolute values.
    /// </summary>
    private Point ConvertToWpfCoordinates(Point p)
    {
        // Needs the window to be attached to a presentation source; before that this throws rather
        // than returning a point.
        var pres = PresentationSource.FromVisual((System.Windows.Media.Visual)_window) ?? throw new Exception("Could not convert to WPF coordinates. Presentation source is null.");
        return pres.CompositionTarget.TransformFromDevice.Transform(p);
    }
}
