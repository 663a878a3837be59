/*
 * Converts a Rectangle into result contracts: a box built without validation, and a four-corner
 * polygon.
 */
namespace UiPath.IntelligentOCR.Helpers
{
    using System.Drawing;

    using UiPath.DocumentProcessing.Contracts;

    internal static class OcrResultsHelper
    {
        public static Box CreateBox(this Rectangle rectangle) => Box.CreateUnchecked(rectangle.Top, rectangle.Left, rectangle.Width, rectangle.Height);

        public static Polygon CreatePolygon(this Rectangle rect)
        {
            // Degenerate rectangles yield no polygon; otherwise the corners go top-left,
            // top-right, bottom-right, bottom-left.
            if (rect.Width == 0 || rect.Height == 0)
            {
                return null;
            }
            return new Polygon(new[] {
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, rect.Top),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Left, rect.Bottom)
            });
        }
    }
}
