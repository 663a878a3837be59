using System;
using System.Collections.Generic;
using System.Drawing;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal static class GeometryCalculator
    {
        // Allow a ±8-degree interval for considering two angles to be equal
        private const double AngleTolerance = 8d;
        
        // Allow a ±10% interval for considering two aspect ratios or distances to be equal
        private const double AspectRatioTolerance = 0.1d;

        public static bool AreDistancesEqual(double d1, double d2)
        {
            // This ratio is not symmetric, and a zero d2 gives infinity or NaN, which never counts
            // as equal. For example, 10 and 11 give about 0.91, which is within 10%.
            var ratio = d1 / d2;
            return Math.Abs(1 - ratio) < AspectRatioTolerance;
        }

        public static bool AreAnglesEqual(double a1, double a2)
        {
            // Angles are compared in degrees with no wrap-around, so 359 and 1 are not treated as
            // equal.
            return Math.Abs(a1 - a2) < AngleTolerance;
        }

        public static bool IsRightAngle(double angle)
        {
            return AreAnglesEqual(angle, 90);
        }

        /// <summary>
        /// Expects four points in ring order. Angles[i] is the interior angle at point i, and
        /// distances[i] is the length of the edge from point i-1 to point i.
        /// </summary>
        public static GeometryInfo CalculatePolygonGeometry(Point[] points)
        {
            Check.Condition(points.Length == 4, "Expected a quadrilateral as input");
            
            var angles = new List<double>();
            var normalizedAngles = new List<double>();
            var distances = new List<double>();
            
            for (var i = 0; i < points.Length; i++)
            {
                var crtPoint = points[i];
                var nextPoint = i == points.Length - 1 ? points[0] : points[i + 1];
                var prevPoint = i == 0 ? points[points.Length - 1] : points[i - 1];
                
                var angle1 = GetAngle(crtPoint, nextPoint);
                var angle2 = GetAngle(crtPoint, prevPoint);
                var diff = Math.Abs(angle1 - angle2);
                if (diff > 180)
                {
                    diff = 360 - diff;
                }

                angles.Add(diff);

                // Get the angle with OX axes for the normalized line (we are concerned only about the slope, not the direction of the lines)
                normalizedAngles.Add(GetNormalizedAngleWithOXAxes(crtPoint, nextPoint));

                // Calculate the distance between the point and its prevPoint
                var distance = Math.Sqrt(
                    (crtPoint.Y - prevPoint.Y) * (crtPoint.Y - prevPoint.Y) +
                    (crtPoint.X - prevPoint.X) * (crtPoint.X - prevPoint.X));
                distances.Add(distance);
            }

            var numberOfParallelLinePairs = 0;
            // Edges 0 and 2 are opposite sides, and so are edges 1 and 3.
            if (AreAnglesEqual(normalizedAngles[0], normalizedAngles[2]) ||
                AreAnglesEqual(Math.Abs(normalizedAngles[0] - normalizedAngles[2]), 180))
            {
                numberOfParallelLinePairs++;
            }

            if (AreAnglesEqual(normalizedAngles[1], normalizedAngles[3]) ||
                AreAnglesEqual(Math.Abs(normalizedAngles[1] - normalizedAngles[3]), 180))
            {
                numberOfParallelLinePairs++;
            }

            return new GeometryInfo(angles.ToArray(), numberOfParallelLinePairs, distances.ToArray());
        }
        
        private static double GetNormalizedAngleWithOXAxes(Point p1, Point p2)
        {
            // Always start with the point that is further to the left or above
            if (p1.X > p2.X || p1.Y > p2.Y)
            {
                (p1, p2) = (p2, p1);
            }

            // The result lies between 0 and 180, so only the slope counts and not the direction.
            // For example, slopes at 30° and 210° both map to 30°, while 150° stays 150°.
            var angle = GetAngle(p1, p2);
            if (angle < 0)
            {
                angle += 180;
            }

            return angle;
        }

        private static double GetAngle(Point p1, Point p2)
        {
            // Screen coordinates are the opposite
            // _ (0,0)
            // |
            // v
            // Y (height, width)
            // We need to flip the coordinates and calculate the angle accordingly
            var direction = new
            {
                X = p2.X - p1.X,
                Y = p2.Y - p1.Y
            };

            // Y is negated so the angle counts counter-clockwise as on a normal math axis. The
            // result is in degrees, from -180 to 180.
            return -(Math.Atan2(direction.Y, direction.X) * 180d / Math.PI);
        }
    }
}
