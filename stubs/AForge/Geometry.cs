// Stand-in for the AForge.NET library: integer points and the simple shape checker (quadrilaterals and their kinds).
using System.Collections.Generic;
using System.Linq;

namespace AForge
{
    public struct IntPoint
    {
        public int X;
        public int Y;

        public IntPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}

namespace AForge.Math.Geometry
{
    public enum PolygonSubType
    {
        Unknown,
        Trapezoid,
        Parallelogram,
        Rectangle,
        Rhombus,
        Square
    }

    /// <summary>
    /// Checks whether a cloud of edge points outlines a quadrilateral, and of which kind.
    /// </summary>
    public class SimpleShapeChecker
    {
        /// <summary>The mean distance of the edge points from the shape, in pixels, that is always accepted.</summary>
        public float MinAcceptableDistortion { get; set; } = 0.5f;

        /// <summary>The accepted mean distance as a share of the shape's mean size, when larger than the minimum.</summary>
        public float RelativeDistortionLimit { get; set; } = 0.03f;

        /// <summary>Tolerance of the angles in degrees (parallel or right angle).</summary>
        public float AngleError { get; set; } = 7;

        /// <summary>Tolerance of equal side lengths, as a share of the longer side.</summary>
        public float LengthError { get; set; } = 0.1f;

        /// <summary>
        /// The corners are the two points farthest apart and the points farthest from the line between them on
        /// either side, in order around the outline. The edge points must lie close to the four sides.
        /// </summary>
        public bool IsQuadrilateral(List<IntPoint> edgePoints, out List<IntPoint> corners)
        {
            corners = null;
            if (edgePoints == null || edgePoints.Count < 4)
                return false;

            double cx = edgePoints.Average(p => p.X), cy = edgePoints.Average(p => p.Y);
            var a = edgePoints.OrderByDescending(p => Sq(p.X - cx) + Sq(p.Y - cy)).First();
            var b = edgePoints.OrderByDescending(p => Sq(p.X - a.X) + Sq(p.Y - a.Y)).First();
            var c = edgePoints.OrderByDescending(p => Side(a, b, p)).First();
            var d = edgePoints.OrderBy(p => Side(a, b, p)).First();
            if (Side(a, b, c) <= 0 || Side(a, b, d) >= 0)
                return false;

            var quad = new List<IntPoint> { a, c, b, d };
            var meanDistance = edgePoints.Average(p => Enumerable.Range(0, 4).Min(i => DistanceToSegment(p, quad[i], quad[(i + 1) % 4])));
            double width = edgePoints.Max(p => p.X) - edgePoints.Min(p => p.X) + 1;
            double height = edgePoints.Max(p => p.Y) - edgePoints.Min(p => p.Y) + 1;
            var limit = System.Math.Max(MinAcceptableDistortion, RelativeDistortionLimit * (width + height) / 2);
            if (meanDistance > limit)
                return false;

            corners = quad;
            return true;
        }

        /// <summary>
        /// Both pairs of opposite sides parallel: a square, rectangle, rhombus or parallelogram (by right angles and
        /// equal sides); one pair: a trapezoid; else unknown.
        /// </summary>
        public PolygonSubType CheckPolygonSubType(List<IntPoint> corners)
        {
            if (corners == null || corners.Count != 4)
                return PolygonSubType.Unknown;

            var sides = Enumerable.Range(0, 4)
                .Select(i => (X: (double)corners[(i + 1) % 4].X - corners[i].X, Y: (double)corners[(i + 1) % 4].Y - corners[i].Y))
                .ToArray();
            var tolerance = System.Math.Sin(AngleError * System.Math.PI / 180);
            var parallel02 = System.Math.Abs(Cross(sides[0], sides[2])) <= tolerance * Length(sides[0]) * Length(sides[2]);
            var parallel13 = System.Math.Abs(Cross(sides[1], sides[3])) <= tolerance * Length(sides[1]) * Length(sides[3]);

            if (parallel02 && parallel13)
            {
                var rightAngle = System.Math.Abs(sides[0].X * sides[1].X + sides[0].Y * sides[1].Y) <= tolerance * Length(sides[0]) * Length(sides[1]);
                var equalSides = System.Math.Abs(Length(sides[0]) - Length(sides[1])) <= LengthError * System.Math.Max(Length(sides[0]), Length(sides[1]));
                if (rightAngle)
                    return equalSides ? PolygonSubType.Square : PolygonSubType.Rectangle;
                return equalSides ? PolygonSubType.Rhombus : PolygonSubType.Parallelogram;
            }

            return parallel02 || parallel13 ? PolygonSubType.Trapezoid : PolygonSubType.Unknown;
        }

        private static double Sq(double value) => value * value;

        private static double Cross((double X, double Y) u, (double X, double Y) v) => u.X * v.Y - u.Y * v.X;

        private static double Length((double X, double Y) u) => System.Math.Sqrt(u.X * u.X + u.Y * u.Y);

        /// <summary>Twice the signed area of the triangle a, b, p: positive on one side of the line ab, negative on the other.</summary>
        private static double Side(IntPoint a, IntPoint b, IntPoint p) => (double)(b.X - a.X) * (p.Y - a.Y) - (double)(b.Y - a.Y) * (p.X - a.X);

        private static double DistanceToSegment(IntPoint p, IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            var lengthSquared = dx * dx + dy * dy;
            var t = lengthSquared == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
            return System.Math.Sqrt(Sq(p.X - a.X - t * dx) + Sq(p.Y - a.Y - t * dy));
        }
    }
}
