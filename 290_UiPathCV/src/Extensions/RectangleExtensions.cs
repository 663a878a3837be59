using System;
using System.Drawing;

namespace UiPath.CV.Extensions
{
    public static class RectangleExtensions
    {
        private const double DefaultDpi = 96.0;

        public static double Area(this Rectangle rectangle) => (double)rectangle.Width * rectangle.Height;

        /// <summary>0 when the rectangles don't overlap.</summary>
        public static double IntersectionArea(this Rectangle rectangle, Rectangle other) => Rectangle.Intersect(rectangle, other).Area();

        /// <summary>Physical pixels to logical ones at the monitor's DPI (96 is 1:1).</summary>
        public static Rectangle PhysicalToLogical(this Rectangle rectangle, double monitorDpi) => Scale(rectangle, DefaultDpi / monitorDpi);

        /// <summary>Logical pixels to physical ones at the monitor's DPI (96 is 1:1).</summary>
        public static Rectangle LogicalToPhysical(this Rectangle rectangle, double monitorDpi) => Scale(rectangle, monitorDpi / DefaultDpi);

        private static Rectangle Scale(Rectangle rectangle, double factor)
        {
            return new Rectangle((int)Math.Round(rectangle.X * factor), (int)Math.Round(rectangle.Y * factor),
                (int)Math.Round(rectangle.Width * factor), (int)Math.Round(rectangle.Height * factor));
        }
    }
}
