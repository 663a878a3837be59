/*
 * Builds the four-vertex polygon form used by Word and Character PolygonPoints from a rectangle,
 * the reverse of ToRectangle.
 */
using System.Drawing;

namespace UiPath.OCR.Contracts.Extensions
{
    internal static class RectangleExtensions
    {
        public static PointF[] ToPointFArray(this RectangleF rectangle)
        {
            PointF tl = new PointF(rectangle.Left, rectangle.Top);
            PointF tr = new PointF(rectangle.Right, rectangle.Top);
            PointF br = new PointF(rectangle.Right, rectangle.Bottom);
            PointF bl = new PointF(rectangle.Left, rectangle.Bottom);

            // Vertices are ordered top-left, top-right, bottom-right, bottom-left, which is
            // clockwise from the top left in screen coordinates where Y grows downward.
            return new PointF[] { tl, tr, br, bl };
        }

        public static PointF[] ToPointFArray(this Rectangle rectangle)
        {
            PointF tl = new PointF(rectangle.Left, rectangle.Top);
            PointF tr = new PointF(rectangle.Right, rectangle.Top);
            PointF br = new PointF(rectangle.Right, rectangle.Bottom);
            PointF bl = new PointF(rectangle.Left, rectangle.Bottom);

            return new PointF[] { tl, tr, br, bl };
        }
    }
}
