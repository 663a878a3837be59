using System;
using System.Drawing;
using System.Runtime.InteropServices;
using UiPath.ChildSession.Client.Helpers;

namespace UiPath.ChildSession.Client
{
    /// <summary>
    /// Draws the visible top-level windows of the second desktop into one Graphics, correcting for
    /// windows whose DPI differs from their monitor's.
    /// </summary>
    internal class SecondaryDesktopPreview
    {
        private readonly LogOnce _logOnce = new LogOnce();
        /// <summary>
        /// Cleared after the first EntryPointNotFoundException, so later calls skip the missing
        /// export and report DPI 0.
        /// </summary>
        private bool _callGetDpiForWindow = true;

        /// <summary>
        /// Screenshot of the calling thread's desktop, at the size of the primary screen: the
        /// visible windows are listed front to back and drawn back to front.
        /// </summary>
        public Bitmap GetPreviewBitmap(System.Threading.CancellationToken ct)
        {
            var screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            var windows = new System.Collections.Generic.List<VisibleWindow>();
            using (var visibleRegion = new Region(screen))
            {
                PInvokeHelper.EnumDesktopWindows(IntPtr.Zero, (windowHandle, _) =>
                {
                    if (ShouldDrawWindow(windowHandle, visibleRegion, out var windowRect))
                        windows.Add(new VisibleWindow(windowHandle, windowRect));
                    return !ct.IsCancellationRequested;
                }, IntPtr.Zero);
            }
            var bitmap = new Bitmap(screen.Width, screen.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            using (var desktopGraphics = Graphics.FromImage(bitmap))
            {
                desktopGraphics.TranslateTransform(-screen.Left, -screen.Top);
                for (var index = windows.Count - 1; index >= 0 && !ct.IsCancellationRequested; index--)
                    DrawWindow(windows[index].windowHandle, windows[index].windowRect, desktopGraphics);
            }
            return bitmap;
        }

        /// <summary>
        /// Callers pass windows front to back, because each drawn window is cut out of
        /// visibleRegion and fully covered windows further back are skipped.
        /// </summary>
        private bool ShouldDrawWindow(IntPtr windowHandle, Region visibleRegion, out Rectangle windowRect)
        {
            windowRect = default;
            const int GWL_EXSTYLE = -20;
            const long WS_EX_NOREDIRECTIONBITMAP = 0x200000;
            // Hidden, minimized and no-redirection-bitmap windows are skipped, since PrintWindow
            // cannot capture the last kind.
            if (!PInvokeHelper.IsWindowVisible(windowHandle) ||
                PInvokeHelper.IsIconic(windowHandle) ||
                ((PInvokeHelper.GetWindowLongPtr(windowHandle, GWL_EXSTYLE).ToInt64() & WS_EX_NOREDIRECTIONBITMAP) != 0))
            {
                return false;
            }
            if (!PInvokeHelper.GetWindowRect(windowHandle, out PInvokeHelper.Rect rect))
            {
                _logOnce.TraceWarning($"GetWindowRect failed (handle: {windowHandle:x}, error: {Marshal.GetLastWin32Error()})");
                return false;
            }
            windowRect = rect.ToRectangle();
            // When activating from Taskbar, the windows show up as visible but have no overlap with the visible region
            // (They do come back visible, but only after the visible region is changed by any other window operation)
            if (!visibleRegion.IsVisible(windowRect))
            {
                return false;
            }
            // Mutates the caller's region, so call order decides which windows count as covered.
            visibleRegion.Exclude(windowRect);
            return true;
        }

        private void DrawWindow(IntPtr windowHandle, Rectangle windowRect, Graphics desktopGraphics)
        {
            // PrintWindow returns a bitmap that corresponds to the DPI 'at the time when the window was created'
            // So, depending on the monitor and the target application, we need to hack the basic window bitmap
            // so the entire 'out of screen' part is wiped and the visible window is rendered with the correct scaling
            const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;
            using (var windowBitmap = new Bitmap(
                width: windowRect.Width,
                height: windowRect.Height,
                format: System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
            {
                using (var windowGraphics = Graphics.FromImage(windowBitmap))
                {
                    var shouldScale = false;
                    // Zero means the API is missing or the window is not DPI-aware, and the window
                    // is then captured unscaled.
                    uint windowDpi = GetDpiForWindow(windowHandle);
                    uint monitorDpi = 0;

                    // If the window is DPI-Aware, then GetDpiForWindow should be available and relevant
                    if (windowDpi != 0)
                    {
                        monitorDpi = GetMonitorDpiForWindow(windowHandle);

                        // If scales are different, we need to scale
                        shouldScale = (monitorDpi != 0) && (windowDpi != monitorDpi);
                    }

                    bool printResult;

                    if (shouldScale)
                    {
                        // Example: window at 144 DPI on a 96 DPI monitor gives ratio 1.5, so a
                        // 400x300 rect is captured at 600x450 and shrunk back to 400x300.
                        var ratio = (float)windowDpi / monitorDpi;

                        using (var unscaledWindowBitmap = new Bitmap(
                            width: (int)(windowRect.Width * ratio),
                            height: (int)(windowRect.Height * ratio),
                            format: System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
                        {
                            using (var unscaledWindowGraphics = Graphics.FromImage(unscaledWindowBitmap))
                            {
                                // Got the screenshot of the window
                                printResult = PrintWindow(windowHandle, unscaledWindowGraphics);

                                // Draw it to the 'rescaling' bitmap
                                windowGraphics.DrawImage(unscaledWindowBitmap, 0, 0, windowRect.Width, windowRect.Height);
                            }
                        }
                    }
                    else
                    {
                        // Got the screenshot of the window
                        printResult = PrintWindow(windowHandle, windowGraphics);
                    }

                    if (!printResult)
                    {
                        _logOnce.TraceWarning($"PrintWindow failed (handle: {windowHandle:x}, error: {Marshal.GetLastWin32Error()})");
                        // On failure nothing is drawn and the region exclusion already made in
                        // ShouldDrawWindow is kept.
                        return;
                    }

                    // PrintWindow fills a black horizontal rectangle over the window title bar on Win10
                    if (PInvokeHelper.DwmGetWindowAttribute(windowHandle, DWMWA_EXTENDED_FRAME_BOUNDS, out PInvokeHelper.Rect bounds, Marshal.SizeOf(typeof(PInvokeHelper.Rect))) == 0)
                    {
                        // Extended frame bounds exclude the invisible resize border, so pixels
                        // outside them are cleared to transparent and the black band is not shown.
                        var visibleRect = bounds.ToRectangle();

                        if (visibleRect != windowRect)
                        {
                            // Exclude the visible part of the window and clear transparent
                            visibleRect.Offset(-windowRect.Left, -windowRect.Top);
                            windowGraphics.ExcludeClip(visibleRect);
                            windowGraphics.Clear(Color.Transparent);
                        }
                    }

                    desktopGraphics.DrawImage(
                        image: windowBitmap,
                        rect: windowRect);
                }
            }
        }

        private bool PrintWindow(IntPtr windowHandle, Graphics graphics)
        {
            var hdc = graphics.GetHdc();
            // Flag 2 is PW_RENDERFULLCONTENT.
            var printResult = PInvokeHelper.PrintWindow(windowHandle, hdc, 2);
            // The HDC has to be released before the Graphics is used again, otherwise DrawImage on
            // it throws.
            graphics.ReleaseHdc(hdc);
            return printResult;
        }

        private uint GetDpiForWindow(IntPtr windowHandle)
        {
            try
            {
                if (_callGetDpiForWindow)
                {
                    return PInvokeHelper.GetDpiForWindow(windowHandle);
                }
            }
            // This is for Windows versions < 10.RS1
            catch(System.EntryPointNotFoundException ex)
            {
                _logOnce.TraceException(ex);
                _callGetDpiForWindow = false;
            }
            return 0;
        }

        private uint GetMonitorDpiForWindow(IntPtr windowHandle)
        {
            // Flag 2 is MONITOR_DEFAULTTONEAREST, so off-screen windows still get a monitor; only
            // the X DPI is used.
            if(PInvokeHelper.GetDpiForMonitor(PInvokeHelper.MonitorFromWindow(windowHandle, 2), 0, out uint dpiX, out uint _) == 0)
            {
                return dpiX;
            }
            return 0;
        }
    }
}
