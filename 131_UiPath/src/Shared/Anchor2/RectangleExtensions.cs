using System;
using System.Linq;
using System.Drawing;

namespace UiPath.Shared.Anchor2
{
    internal static class RectangleExtensions
    {
        /// <summary>
        /// Default threshold for Overlaps: the shared area must cover at least nine tenths of the
        /// smaller box.
        /// </summary>
        private const double MaxAreaIntersection = 0.9;

        public static double IntersectionOverUnion(this Rectangle first, Rectangle other)
        {
            double area = Rectangle.Intersect(first, other).Area();
            // Ranges from 0 for disjoint boxes to 1 for identical ones. Example: two 10x10 boxes
            // sharing a 5x10 strip give 50 / (100 + 100 - 50) = 0.33.
            return area / (first.Area() + other.Area() - area);
        }

        /// <summary>
        /// Compute the intersection over smallest area of the two bounding boxes.
        /// </summary>
        public static double IntersectionOverSmallestArea(this Rectangle r, Rectangle other)
        {
            var area = Rectangle.Intersect(r, other).Area();
            var minArea = Math.Min(r.Area(), other.Area());
            // Example: a 10x10 box inside a 100x100 box gives 1. If either box has zero area the
            // result is NaN or infinity.
            return area / minArea;
        }

        // r.intersect(other).area() >= other.Area() * percentage
        public static bool Contains(this Rectangle r, Rectangle other, double percentage)
        {
            // Asymmetric: the result is measured against other's area, not r's.
            return Rectangle.Intersect(r, other).Area() / other.Area() >= percentage;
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
            // The product is computed in int before widening to double.
            return r.Width * r.Height;
        }

        public static Point Center(this Rectangle r)
        {
            // Integer division rounds odd sizes down toward the top-left.
            return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }
    }
}
