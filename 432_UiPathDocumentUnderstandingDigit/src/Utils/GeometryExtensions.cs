using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    /// <summary>
    /// Conversions between drawing rectangles and points and the contract's boxes and polygons.
    /// </summary>
    internal static class GeometryExtensions
    {
        public static Box ToBox(this Rectangle rectangle) =>
            Box.CreateUnchecked(rectangle.Top, rectangle.Left, rectangle.Width, rectangle.Height);

        public static Rectangle ToRectangle(this Box box) =>
            new Rectangle((int)Math.Round(box.Left), (int)Math.Round(box.Top), (int)Math.Round(box.Width), (int)Math.Round(box.Height));

        /// <summary>
        /// Grows (or shrinks) the box by the factor around its center.
        /// </summary>
        public static Box Enlarge(this Box box, float factor)
        {
            var width = box.Width * factor;
            var height = box.Height * factor;
            return Box.CreateUnchecked(box.Top - (height - box.Height) / 2, box.Left - (width - box.Width) / 2, width, height);
        }

        public static Polygon ToPolygon(this IEnumerable<Point> points) =>
            new Polygon(points.Select(p => new PointF(p.X, p.Y)).ToArray());

        /// <summary>
        /// Moves every point away from (or toward) the polygon's center by the factor.
        /// </summary>
        public static Polygon Enlarge(this Polygon polygon, float factor)
        {
            var centerX = polygon.Points.Average(p => p.X);
            var centerY = polygon.Points.Average(p => p.Y);
            return new Polygon(polygon.Points
                .Select(p => new PointF(centerX + (p.X - centerX) * factor, centerY + (p.Y - centerY) * factor))
                .ToArray());
        }

        public static Polygon Transform(this Polygon polygon, Matrix matrix)
        {
            var points = polygon.Points.ToArray();
            matrix.TransformPoints(points);
            return new Polygon(points);
        }

        public static Box GetBoundingBox(this Polygon polygon)
        {
            var left = polygon.Points.Min(p => p.X);
            var top = polygon.Points.Min(p => p.Y);
            return Box.CreateUnchecked(top, left, polygon.Points.Max(p => p.X) - left, polygon.Points.Max(p => p.Y) - top);
        }
    }
}
