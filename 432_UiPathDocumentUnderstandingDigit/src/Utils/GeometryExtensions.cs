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

        /// <summary>
        /// The axis-aligned box around the four corners of the box moved by the matrix.
        /// </summary>
        public static Box Transform(this Box box, Matrix matrix)
        {
            var points = new[]
            {
                new PointF((float)box.Left, (float)box.Top), new PointF((float)box.Right, (float)box.Top),
                new PointF((float)box.Left, (float)box.Bottom), new PointF((float)box.Right, (float)box.Bottom)
            };
            matrix.TransformPoints(points);
            var left = points.Min(p => p.X);
            var top = points.Min(p => p.Y);
            return Box.CreateUnchecked(top, left, points.Max(p => p.X) - left, points.Max(p => p.Y) - top);
        }

        public static Box Translate(this Box box, double dx, double dy) =>
            Box.CreateUnchecked(box.Top + dy, box.Left + dx, box.Width, box.Height);

        /// <summary>
        /// Maps a box on an unturned page of the given size to where it is on the page as displayed when the
        /// page shows turned by the rotation (a page turned a quarter clockwise in the document shows as
        /// <see cref="Rotation.CCW"/> content): width and height swap for quarter turns.
        /// </summary>
        public static Box DeRotate(this Box box, Rotation rotation, double pageWidth, double pageHeight)
        {
            switch (rotation)
            {
                case Rotation.CCW:
                    return Box.CreateUnchecked(box.Left, pageHeight - box.Bottom, box.Height, box.Width);
                case Rotation.Flip:
                    return Box.CreateUnchecked(pageHeight - box.Bottom, pageWidth - box.Right, box.Width, box.Height);
                case Rotation.CW:
                    return Box.CreateUnchecked(pageWidth - box.Right, box.Top, box.Height, box.Width);
                default:
                    return box;
            }
        }
    }
}
