using System;
using System.Drawing;
using System.Linq;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.Helpers
{
    /// <summary>
    /// Maps a box that a service reports on the upright, straightened page back onto the image as
    /// it was sent: first the quarter turn of the page is undone, then the page's skew.
    /// </summary>
    public static class GeometryExtensions
    {
        public static PointF GetCenter(this Image image)
        {
            return new PointF(image.Width / 2f, image.Height / 2f);
        }

        /// <summary>The four corners, clockwise from the text's top-left corner.</summary>
        public static PointF[] GetRotatedAndSkewedPolygon(this Rectangle rectangle, OCRRotation rotation, int width, int height, PointF center, float angle)
        {
            var corners = new[]
            {
                new PointF(rectangle.Left, rectangle.Top),
                new PointF(rectangle.Right, rectangle.Top),
                new PointF(rectangle.Right, rectangle.Bottom),
                new PointF(rectangle.Left, rectangle.Bottom),
            };
            return corners.Select(p => Skew(Unrotate(p, rotation, width, height), center, angle)).ToArray();
        }

        /// <summary>The upright box around the mapped corners.</summary>
        public static RectangleF GetRotatedAndSkewedRectangle(this Rectangle rectangle, OCRRotation rotation, int width, int height, PointF center, float angle)
        {
            var polygon = rectangle.GetRotatedAndSkewedPolygon(rotation, width, height, center, angle);
            return RectangleF.FromLTRB(polygon.Min(p => p.X), polygon.Min(p => p.Y), polygon.Max(p => p.X), polygon.Max(p => p.Y));
        }

        /// <summary>
        /// A point on the upright page back on the image (width x height) whose text is turned by
        /// the rotation (counter-clockwise).
        /// </summary>
        private static PointF Unrotate(PointF p, OCRRotation rotation, int width, int height)
        {
            switch (rotation)
            {
                case OCRRotation.Rotate90:
                    return new PointF(p.Y, height - p.X);
                case OCRRotation.Rotate180:
                    return new PointF(width - p.X, height - p.Y);
                case OCRRotation.Rotate270:
                    return new PointF(width - p.Y, p.X);
                default:
                    return p;
            }
        }

        /// <summary>Turns the point about the center by the angle in degrees (clockwise on screen).</summary>
        private static PointF Skew(PointF p, PointF center, float angle)
        {
            if (Math.Abs(angle) < float.Epsilon)
                return p;
            var rad = angle * Math.PI / 180;
            double cos = Math.Cos(rad), sin = Math.Sin(rad);
            double dx = p.X - center.X, dy = p.Y - center.Y;
            return new PointF((float)(center.X + dx * cos - dy * sin), (float)(center.Y + dx * sin + dy * cos));
        }
    }
}
