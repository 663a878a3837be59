using System.Drawing;

namespace UiPath.TorvaVio.Utils.Geometry
{
    internal static class RectangleExtensions
    {
        /// <summary>
        /// The points come in the order top-left, bottom-left, top-right, bottom-right. Right and
        /// Bottom are X + Width and Y + Height, so Rectangle(2, 3, 4, 5) gives (2,3), (2,8), (6,3),
        /// (6,8).
        /// </summary>
        internal static PointF[] ExtractPointsArray(this Rectangle rectangle)
        {
            var p1 = new PointF(rectangle.Left, rectangle.Top);
            var p2 = new PointF(rectangle.Left, rectangle.Bottom);
            var p3 = new PointF(rectangle.Right, rectangle.Top);
            var p4 = new PointF(rectangle.Right, rectangle.Bottom);
            return new[] { p1, p2, p3, p4 };
        }
    }
}
