/*
 * Converts a polygon's vertices into the smallest integer rectangle that encloses them, or
 * Rectangle.Empty when there are none.
 */
using System;
using System.Drawing;
using System.Linq;

namespace UiPath.OCR.Contracts.Extensions
{
    internal static class PointExtensions
    {
        public static Rectangle ToRectangle(this PointF[] points)
        {
            if (points == null || !points.Any())
            {
                return Rectangle.Empty;
            }

            // Bounds come from the extreme coordinates and are then rounded; for example, X values
            // 1.4 and 10.6 give left 1, right 11 and width 10.
            var left = points.Min(p => p.X);
            var right = points.Max(p => p.X);
            var top = points.Min(p => p.Y);
            var bottom = points.Max(p => p.Y);

            return Rectangle.FromLTRB((int)Math.Round(left), (int)Math.Round(top), (int)Math.Round(right), (int)Math.Round(bottom));
        }
    }
}
