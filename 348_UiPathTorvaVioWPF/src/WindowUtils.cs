/*
 * Sizes a window as a fraction of either the screen it will open on or a size from ProcessUtils,
 * keeping sizes in WPF device-independent units. Screen sizing briefly shows an invisible
 * reference window, reads its monitor's working area in pixels and divides by that window's DPI
 * transform. Both entry points trace errors instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using UiPath.TorvaVio.WPF.Processes;

namespace UiPath.TorvaVio.WPF
{
    internal static class WindowUtils
    {
        public const double DefaultScreenHeightFactor = 0.9;
        public const double DefaultScreenWidthFactor = 0.9;

        internal static void TrySetWindowProportionalToScreenSize(this Window childWindow, double heightFactor = DefaultScreenHeightFactor, double widthFactor = DefaultScreenWidthFactor)
        {
            try
            {
                var referenceWindow = CreateSizeReferenceWindow(childWindow.WindowStartupLocation);
                // Showing it creates the window handle and presentation source that
                // GetScaledScreenSize reads.
                referenceWindow.Show();
                var (scaledScreenWidth, scaledScreenHeight) = GetScaledScreenSize(referenceWindow);
                // Example: a 1920x1040 working area at 150% scaling gives 1280x693 units, and the
                // 0.9 factors make that 1152x624, unless MinWidth or MinHeight is larger.
                childWindow.Width = Math.Max(scaledScreenWidth * widthFactor, childWindow.MinWidth);
                childWindow.Height = Math.Max(scaledScreenHeight * heightFactor, childWindow.MinHeight);
                referenceWindow.Close();
            }
            catch (Exception e)
            {
                Trace.TraceError("Error setting window proportional to screen size. Error is: {0}", e);
            }
        }
        
        /// <summary>
        /// Defaults take a third of the width and half the height, for example 500x450 from
        /// 1500x900; unlike the screen variant, MinWidth and MinHeight are not applied.
        /// </summary>
        internal static void TrySetWindowProportionalToParentSize(this Window childWindow, Visual scalingReference, double heightFactor = 0.5, double widthFactor = 1.0 / 3)
        {
            try
            {
                ProcessUtils.GetCurrentProcessWindowSizeScaled(out var scaledWidth, out var scaledHeight, scalingReference);
                childWindow.Width = scaledWidth * widthFactor;
                childWindow.Height = scaledHeight * heightFactor;
            }
            catch (Exception e)
            {
                Trace.TraceError("Error setting window proportional to parent size. Error is: {0}", e);
            }
        }
        
        private static (double width, double height) GetScaledScreenSize(Window window)
        {
            var screen = Screen.FromHandle(new WindowInteropHelper(window).Handle);
            //error after calculations are up to 5 digits, which means most of the results are converted to 0 in device independent pixels
            //hwndTarget.TransformToDevice is faster and gives consistent results on multi-dpi, better use that instead.
            var targetDevice = PresentationSource.FromVisual(window).CompositionTarget.TransformToDevice;
            // WorkingArea is in physical pixels and excludes the taskbar; M11 and M22 are the
            // horizontal and vertical scale factors.
            var targetScreenWidth = screen.WorkingArea.Width / targetDevice.M11;
            var targetScreenHeight = screen.WorkingArea.Height / targetDevice.M22;
            return (targetScreenWidth, targetScreenHeight);
        }

        private static Window CreateSizeReferenceWindow(WindowStartupLocation startupLocation)
        {
            // Zero size, transparency and no hit testing keep the window unseen and inert, and WPF
            // allows AllowsTransparency only with WindowStyle.None. The startup location is copied
            // so the window is placed by the same rule as the child.
            return new Window
            {
                ResizeMode = ResizeMode.NoResize,
                WindowState = WindowState.Normal,
                WindowStyle = WindowStyle.None,
                Background = Brushes.Transparent,
                Width = 0,
                Height = 0,
                AllowsTransparency = true,
                IsHitTestVisible = false,
                WindowStartupLocation = startupLocation,
            };
        }
    }
}
