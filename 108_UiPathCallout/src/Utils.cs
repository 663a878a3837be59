/*
 * Provides static helpers for the callout: argument checks, converting CSS rgb and rgba strings
 * into WPF colours, and moving between System.Drawing and WPF coordinates. It also scales a screen
 * rectangle from device pixels to 96-DPI units.
 */
using System;
using System.Windows;
using System.Windows.Media;
using UiPath.Callout.Properties;
using UiPath.Callout.Interface;

namespace UiPath.Callout
{
    public class Utils
    {
        private const string RGBCOLOR = "rgb(", RGBACOLOR = "rgba(";
        /// <summary>
        /// This is the reference DPI at which one device-independent unit equals one pixel.
        /// </summary>
        private const int Standard_Dpi = 96;
        public const int CalloutDefaultHeight = 237;
        public const int CalloutDefaultWidth = 355;

        /// <summary>
        /// Throws ArgumentException carrying failMessage when condition is false. The message is
        /// empty by default.
        /// </summary>
        public static void CheckArg(bool condition, string failMessage = "")
        {
            if (!condition)
            {
                throw new ArgumentException(failMessage);
            }
        }

        /// <summary>
        /// Only "rgb(" and "rgba(" prefixes are parsed; anything else, such as a hex or named
        /// colour, returns DefaultColor. Each colour channel must parse as a byte (0-255) and the
        /// alpha as a fraction from 0 to 1, or parsing throws.
        /// </summary>
        public static Color ConvertCssColor(string backColor, Color DefaultColor)
        {
            if (backColor.StartsWith(RGBCOLOR))
            {
                var index = RGBCOLOR.Length;
                // Gives the length of the text between the prefix and the first ')'. For "rgb(10,
                // 20, 30)" that is 14 - 4 = 10, which yields "10, 20, 30".
                var valLength = backColor.IndexOf(")", StringComparison.Ordinal) - index;
                var strings = backColor.Substring(index, valLength).Split(',');
                var r = byte.Parse(strings[0].Trim());
                var g = byte.Parse(strings[1].Trim());
                var b = byte.Parse(strings[2].Trim());
                return Color.FromRgb(r, g, b);
            }
            // A string starting with "rgba(" never matches the "rgb(" test above, because its
            // fourth character is 'a'.
            if (backColor.StartsWith(RGBACOLOR))
            {
                var index = RGBACOLOR.Length;
                var valLength = backColor.IndexOf(")", StringComparison.Ordinal) - index;
                var strings = backColor.Substring(index, valLength).Split(',');
                var r = byte.Parse(strings[0].Trim());
                var g = byte.Parse(strings[1].Trim());
                var b = byte.Parse(strings[2].Trim());
                // Alpha is parsed with the invariant culture, so a '.' decimal point works under
                // any machine locale.
                var a = double.Parse(strings[3].Trim(), System.Globalization.CultureInfo.InvariantCulture);

                // Scales the alpha fraction to a byte. For example, 0.5 gives 127.5, which
                // Math.Round's default round-to-even turns into 128.
                return Color.FromArgb((byte)Math.Round(a * 255), r, g, b);
            }

            return DefaultColor;
        }

        /// <summary>
        /// Copies the integer coordinates into a WPF point of doubles.
        /// </summary>
        public static System.Windows.Point ToWindowsPoint(System.Drawing.Point point)
        {
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// Reads the screen DPI through a Graphics made for the desktop handle and divides position
        /// and size by DPI/96, truncating the results to int. At 144 DPI on both axes, a rectangle
        /// at 300,150 sized 600 by 300 becomes 200,100 sized 400 by 200.
        /// </summary>
        public static System.Drawing.Rectangle GetScaledRectangle(System.Drawing.Rectangle elementPosition)
        {
            float dpiScaleX;
            float dpiScaleY;
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiScaleY = g.DpiY;
                dpiScaleX = g.DpiX;
            }
            var dpiScalePropX = (dpiScaleY / Standard_Dpi);
            var dpiScalePropY = (dpiScaleX / Standard_Dpi);

            var x = elementPosition.Left / dpiScalePropY;
            var y = elementPosition.Top / dpiScalePropX;
            var height = elementPosition.Height / dpiScalePropX;
            var width = elementPosition.Width / dpiScalePropY;

            return new System.Drawing.Rectangle((int)x, (int)y, (int)width, (int)height); ;
        }
    }
}
