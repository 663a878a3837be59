/*
 * Converts the pixel working area of the process's screen into WPF device-independent units, then
 * adds a small margin.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace UiPath.Form.Host.Local.Utilities
{
    public static class WindowUtils
    {
        /// <summary>
        /// The DPI at which one pixel equals one device-independent unit.
        /// </summary>
        private const int Standard_DPI = 96;
        private const double Margin = 12;

        /*
        * this method calculates the working area's height and width
        */
        public static (double, double) GetWorkingWindowSize()
        {
            // The graphics object is created for a zero handle, so it reports the system DPI
            // rather than the DPI of any one window.
            float dpiX, dpiY;
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiX = graphics.DpiX;
                dpiY = graphics.DpiY;
            }
            // For example, at 144 DPI the multiplier is 1.5, so a working height of 1040 px
            // becomes 693.33 plus 12/1.5 = 8, giving 701.33.
            var heightMultiplier = dpiY / Standard_DPI;
            var widthMultiplier = dpiX / Standard_DPI;

            //get the screen of the current process
            var screenProcess = Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
            //get the height of the working area
            var Height = screenProcess.WorkingArea.Height / heightMultiplier + Margin / heightMultiplier;
            //get the width of the working area 
            var Width = screenProcess.WorkingArea.Width / widthMultiplier + Margin / heightMultiplier;

            // The tuple order is height then width, and callers read it as Item1 and Item2.
            return (Height, Width);
        }
    }
}
