using System;
using System.Drawing;
using System.Linq;

namespace UiPath.Core.Activities.Anchor2.Helpers
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Default threshold for Overlaps: the shared area must cover at least nine tenths of the
        /// smaller box.
        /// </summary>
        private const double MaxAreaIntersection = 0.9;

        /// <summary>
        /// Ranges from 0 for disjoint boxes to 1 for identical ones. Example: two 10x10 boxes
        /// sharing a 5x10 strip give 50 / (100 + 100 - 50) = 0.33.
        /// </summary>
        public static double IntersectionOverUnion(this Rectangle first, Rectangle other)
        {
            double area = Rectangle.Intersect(first, other).Area();
            return area / (first.Area() + other.Area() - area);
        }

        // r.intersect(other).area() >= other.Area() * percentage
        public static bool Contains(this Rectangle r, Rectangle other, double percentage)
        {
            // Fraction of other's area that lies inside r, so the result is asymmetric. A
            // zero-area other yields NaN or infinity, and NaN never passes the comparison.
            return Rectangle.Intersect(r, other).Area() / other.Area() >= percentage;
        }

        /// <summary>
        /// Compute the intersection over smallest area of the two bounding boxes.
        /// </summary>
        public static double IntersectionOverSmallestArea(this Rectangle r, Rectangle other)
        {
            var area = Rectangle.Intersect(r, other).Area();
            var minArea = Math.Min(r.Area(), other.Area());
            // Example: a 10x10 box fully inside a 100x100 box gives 100 / 100 = 1, even though
            // their union ratio is only 0.01.
            return area / minArea;
        }

        /// <summary>
        /// Determine if a bounding box overlaps with another one. Return true
        /// if the intersection over smallest area is at least
        /// the given percentage.
        /// </summary>
        public static bool Overlaps(this Rectangle r, Rectangle other, double percentage = MaxAreaIntersection)
        {
            return r.IntersectionOverSmallestArea(other) >= percentage;
        }

        public static double Area(this Rectangle r)
        {
            // Width times Height is computed in int before widening, so very large rectangles can
            // overflow.
            return r.Width * r.Height;
        }

        public static Point Center(this Rectangle r)
        {
            // Integer division rounds half-widths down, so odd sizes put the centre left of and
            // above the true midpoint.
            return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }
    }
}
