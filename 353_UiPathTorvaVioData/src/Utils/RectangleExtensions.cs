/*
 * Converts integer rectangles into float corner points and into Box values.
 */
using System.Drawing;
using UiPath.DocumentProcessing.Contracts;

namespace UiPath.TorvaVio.Data.Utils
{
    internal static class RectangleExtensions
    {
        internal static PointF[] ExtractPointsArray(this Rectangle rectangle)
        {
            // The points come back as top-left, bottom-left, top-right, bottom-right, with the
            // integer edges widened to float.
            var (topLeft, bottomLeft, topRight, bottomRight) = (
            new PointF(rectangle.Left, rectangle.Top), 
            new PointF(rectangle.Left, rectangle.Bottom), 
            new PointF(rectangle.Right, rectangle.Top), 
            new PointF(rectangle.Right, rectangle.Bottom));
            return new PointF[4] { topLeft, bottomLeft, topRight, bottomRight };
        }

        public static Box ToBox(this Rectangle thisRectangle)
        {
            return Box.CreateUnchecked(thisRectangle.Top, thisRectangle.Left, thisRectangle.Width, thisRectangle.Height);
        }
    }
}
