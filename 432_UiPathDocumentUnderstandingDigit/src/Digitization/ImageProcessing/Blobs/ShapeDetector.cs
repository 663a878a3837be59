/*
 * Classifies an approximated outline by its vertex count. For four vertices it uses
 * GeometryCalculator's parallel-pair count, edges equal within ±10% and angles within ±8°, and
 * returns the most specific PolygonType that matches.
 */
using System.Linq;
using System.Drawing;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal static class ShapeDetector
    {
        public static PolygonType GetPolygonType(Point[] points)
        {
            if (points.Length == 3)
            {
                return PolygonType.Triangle;
            }

            // Any count other than 3 or 4 is Unknown, including five-sided outlines left by the
            // approximation.
            if (points.Length != 4)
            {
                return PolygonType.Unknown;
            }

            var geometryInfo = GeometryCalculator.CalculatePolygonGeometry(points);
            var angles = geometryInfo.AnglesBetweenEdges;
            var numberOfParallelLinePairs = geometryInfo.NumberOfParallelLinePairs;
            var distances = geometryInfo.Distances;

            // Distances[i] runs from point i to its predecessor, so indices 0/2 and 1/3 are
            // opposite edges.
            var hasEqualOppositeEdges = GeometryCalculator.AreDistancesEqual(distances[0], distances[2]) &&
                                       GeometryCalculator.AreDistancesEqual(distances[1], distances[3]);
            // Example: edges 100, 95, 100, 95 are all within 10% of each other, so with four right
            // angles the outline is a Square.
            var hasEqualEdges = hasEqualOppositeEdges && GeometryCalculator.AreDistancesEqual(distances[0], distances[1]);
            
            var isParallelogram = numberOfParallelLinePairs == 2 && hasEqualOppositeEdges;
            
            var isRhombus = isParallelogram && hasEqualEdges;

            var isTrapezoid = numberOfParallelLinePairs > 0;
            var isRightAngledTrapezoid =
                numberOfParallelLinePairs > 0 &&
                angles.Any(GeometryCalculator.IsRightAngle);
            
            var isRectangle =
                isParallelogram &&
                angles.All(GeometryCalculator.IsRightAngle);
            
            // The checks run from most to least specific; a square also passes the rhombus test,
            // so reordering them changes results.
            if (isRectangle && GeometryCalculator.AreDistancesEqual(distances[0], distances[1]))
            {
                return PolygonType.Square;
            }
            
            if (isRectangle)
            {
                return PolygonType.Rectangle;
            }

            if (isRhombus)
            {
                return PolygonType.Rhombus;
            }
            
            if (isParallelogram)
            {
                return PolygonType.Parallelogram;
            }

            if (isRightAngledTrapezoid)
            {
                return PolygonType.RightAngledTrapezoid;
            }

            // Also reached by two parallel pairs with unequal opposite edges and no right angle.
            if (isTrapezoid)
            {
                return PolygonType.Trapezoid;
            }

            return PolygonType.Unknown;
        }
    }
}
