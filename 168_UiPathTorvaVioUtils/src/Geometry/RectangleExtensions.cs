/*
 * Converts between rectangles and point arrays: a rectangle becomes its four corner points, and an
 * array of points becomes the integer rectangle that bounds them.
 */
using System;
using System.Drawing;
using System.Linq;

namespace UiPath.TorvaVio.Utils.Geometry
{
    internal static class RectangleExtensions
    {
        /// <summary>
        /// Corners come out in the order top-left, bottom-left, top-right, bottom-right.
        /// </summary>
        internal static PointF[] ExtractPointsArray(this Rectangle rectangle)
        {
            var p1 = new PointF(rectangle.Left, rectangle.Top);
            var p2 = new PointF(rectangle.Left, rectangle.Bottom);
            var p3 = new PointF(rectangle.Right, rectangle.Top);
            var p4 = new PointF(rectangle.Right, rectangle.Bottom);
            return new[] { p1, p2, p3, p4 };
        }

        /// <summary>
        /// The smallest rectangle holding all the points, each edge rounded on its own.
        /// </summary>
        internal static Rectangle ToRectangle(this PointF[] points)
        {
            // An empty array makes Min and Max throw InvalidOperationException.
            var left = points.Min(p => p.X);
            var right = points.Max(p => p.X);
            var top = points.Min(p => p.Y);
            var bottom = points.Max(p => p.Y);
            // Math.Round rounds halves to even, so points (0.4, 1.6) and (3.5, 2.5) give left 0,
            // top 2, right 4, bottom 2.
            return Rectangle.FromLTRB((int)Math.Round(left), (int)Math.Round(top), (int)Math.Round(right), (int)Math.Round(bottom));
        }
    }
}
