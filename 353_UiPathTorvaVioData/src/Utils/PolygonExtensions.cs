/*
 * Geometry helpers for document polygons: merging, splitting, scaling, rotating and measuring
 * them. Merge finds a shared pair of axis vectors from the edges of all input quadrilaterals. It
 * maps every point into that frame with the inverse matrix and takes the axis-aligned bounding box
 * there. The box is then mapped back, giving one quadrilateral aligned with the inputs' common
 * slant. Splitting is also done on quadrilaterals, cutting the top and bottom edges at matching
 * fractions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;
using System.Drawing.Drawing2D;

namespace UiPath.TorvaVio.Data.Utils
{
    internal static class PolygonExtensions
    {
        /// <summary>
        /// Cosine of 30 degrees (about 0.866); axis vectors closer than 30 degrees to parallel, or
        /// to anti-parallel, are treated as degenerate.
        /// </summary>
        private static readonly float _cosMinBasisAngle = (float)Math.Cos(30.0 * (Math.PI / 180.0));

        public static Polygon Merge(this IEnumerable<Polygon> polygons)
        {
            return new Polygon(MergePolygons(polygons.Select((Polygon p) => p.Points)));
        }

        public static Polygon Merge(this Polygon polygon, Polygon polygonToMergeWidth)
        {
            return Merge(new Polygon[2] { polygon, polygonToMergeWidth });
        }

        /// <summary>
        /// The returned halves keep the input's vertex order; see SplitPolygon for how the cut
        /// positions are derived.
        /// </summary>
        public static (Polygon Item1, Polygon Item2) Split(this Polygon polygon, int lengthOfFirstWord, int totalLength, float gap = 0.5f)
        {
            (IEnumerable<PointF>, IEnumerable<PointF>) parts = SplitPolygon(polygon.Points, lengthOfFirstWord, totalLength, gap);
            IEnumerable<PointF> firstPart = parts.Item1;
            IEnumerable<PointF> secondPart = parts.Item2;
            return (new Polygon(firstPart), new Polygon(secondPart));
        }

        public static Polygon Scale(this Polygon polygon, float horizontalScalingFactor, float verticalScalingFactor)
        {
            // Coordinates are divided, not multiplied, by the factors, so a factor of 2 halves
            // every coordinate.
            return new Polygon(polygon.Points.Select((PointF p) => new PointF(p.X / horizontalScalingFactor, p.Y / verticalScalingFactor)));
        }

        public static Polygon Scale(this Polygon polygon, float scalingFactor)
        {
            return polygon.Scale(scalingFactor, scalingFactor);
        }

        public static Polygon Transform(this Polygon polygon, Matrix matrix)
        {
            // Copies the points first because Matrix.TransformPoints rewrites the array in place,
            // which would otherwise change the source polygon's own points.
            PointF[] points = polygon.Points.Select((PointF p) => new PointF(p.X, p.Y)).ToArray();
            matrix.TransformPoints(points);
            return new Polygon(points);
        }

        /// <summary>
        /// Takes the largest absolute X and Y change over consecutive vertex pairs, without the
        /// closing edge from last to first; for (0,0),(10,0),(10,5),(0,5) it returns 10 by 5. With
        /// fewer than two points both sides stay float.MinValue.
        /// </summary>
        public static SizeF GetSize(this Polygon polygon)
        {
            float maxWidth = float.MinValue;
            float maxHeight = float.MinValue;
            for (int i = 0; i < polygon.Points.Length - 1; i++)
            {
                float width = Math.Abs(polygon.Points[i].X - polygon.Points[i + 1].X);
                float height = Math.Abs(polygon.Points[i].Y - polygon.Points[i + 1].Y);
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
                if (height > maxHeight)
                {
                    maxHeight = height;
                }
            }
            return new SizeF(maxWidth, maxHeight);
        }

        /// <summary>
        /// Maps each point into the page frame for the given rotation using the page width and
        /// height; None, or any other value, keeps the point unchanged.
        /// </summary>
        public static Polygon DeRotate(this Polygon polygon, Rotation rotation, float pageWidth, float pageHeight)
        {
            List<PointF> list = new List<PointF>();
            PointF[] points = polygon.Points;
            foreach (PointF pointF in points)
            {
                switch (rotation)
                {
                    case Rotation.CCW90:
                        list.Add(new PointF(pointF.Y, pageWidth - pointF.X));
                        break;
                    case Rotation.CCW180:
                        list.Add(new PointF(pageWidth - pointF.X, pageHeight - pointF.Y));
                        break;
                    case Rotation.CCW270:
                        list.Add(new PointF(pageHeight - pointF.Y, pointF.X));
                        break;
                    default:
                        list.Add(pointF);
                        break;
                }
            }
            return new Polygon(list.ToArray());
        }

        public static Polygon Rotate(this Polygon polygon, Rotation rotation, float pageWidth, float pageHeight)
        {
            // Each rotation is applied through DeRotate with the opposite quarter turn; 180
            // degrees maps to itself.
            return rotation switch
            {
                Rotation.CCW90 => polygon.DeRotate(Rotation.CCW270, pageWidth, pageHeight),
                Rotation.CCW180 => polygon.DeRotate(Rotation.CCW180, pageWidth, pageHeight),
                Rotation.CCW270 => polygon.DeRotate(Rotation.CCW90, pageWidth, pageHeight),
                _ => new Polygon(polygon.Points),
            };
        }

        /// <summary>
        /// Uses only the edge from the first to the second point and negates its atan2 angle in
        /// degrees: for (0,0) to (10,10) atan2 gives 45, so -45 is returned. Needs at least two
        /// points.
        /// </summary>
        public static double GetSkewAngle(this Polygon polygon)
        {
            PointF[] points = polygon.Points;
            var (dx, dy) = (x: points[1].X - points[0].X, y: points[1].Y - points[0].Y);
            return 0.0 - Math.Atan2(dy, dx) * 180.0 / Math.PI;
        }

        public static Box GetBoundingBox(this Polygon polygon)
        {
            var (min, max) = FindMinMaxPoints(polygon.Points);
            // Arguments go in the same top, left, width, height order that
            // RectangleExtensions.ToBox uses.
            return Box.CreateUnchecked(min.Y, min.X, max.X - min.X, max.Y - min.Y);
        }

        public static PointF GetCenter(this Polygon polygon)
        {
            // This is the plain average of the vertices, not the area centroid; LINQ Average
            // throws on a polygon with no points.
            return new PointF(polygon.Points.Average((PointF p) => p.X), polygon.Points.Average((PointF p) => p.Y));
        }

        /// <summary>
        /// Even-odd ray casting: every edge crossing the horizontal line through the test point to
        /// its left flips the result, so an odd count means inside. Points lying exactly on an edge
        /// may fall either way.
        /// </summary>
        public static bool ContainsPoint(this Polygon polygon, PointF testPoint)
        {
            PointF[] points = polygon.Points;
            bool result = false;
            int previous = points.Count() - 1;
            for (int i = 0; i < points.Count(); i++)
            {
                // One endpoint must be strictly below the test Y and the other at or above it.
                // This half-open rule counts a shared vertex once and skips horizontal edges, so
                // the division never has equal Y values.
                if (((points[i].Y < testPoint.Y && points[previous].Y >= testPoint.Y) || (points[previous].Y < testPoint.Y && points[i].Y >= testPoint.Y)) && points[i].X + (testPoint.Y - points[i].Y) / (points[previous].Y - points[i].Y) * (points[previous].X - points[i].X) < testPoint.X)
                {
                    result = !result;
                }
                previous = i;
            }
            return result;
        }

        public static IEnumerable<PointF> MergePolygons(this IEnumerable<IEnumerable<PointF>> inputPolygons)
        {
            return MergePolygons(inputPolygons.Select((IEnumerable<PointF> polygon) => polygon.ToArray()).ToArray());
        }

        public static IEnumerable<PointF> MergePolygons(this IReadOnlyCollection<IReadOnlyCollection<PointF>> polygons)
        {
            Check.Condition(polygons.Count != 0, "Requires one or more polygons.");
            // A single polygon is returned as is, with no four-sided check; with two or more,
            // every polygon must have four points.
            if (polygons.Count == 1)
            {
                return polygons.First();
            }
            using Matrix matrix = FindTransformationMatrix(polygons);
            using Matrix inverseMatrix = matrix.Clone();
            inverseMatrix.Invert();
            // The inverse matrix carries page points into the frame spanned by the found axes,
            // where an axis-aligned box fits the slanted inputs tightly.
            PointF[] points = polygons.GetAllPoints().TransformPoints(inverseMatrix);
            // The box corners go back to page space. If the axes are not perpendicular the result
            // is a parallelogram rather than a rectangle.
            points = points.FindBoundingBoxPolygon().TransformPoints(matrix);
            return points;
        }

        /// <summary>
        /// Expects the corners as A top-left, B top-right, C bottom-right, D bottom-left, and
        /// lengthOfFirstWord below totalLength. The width is split into totalLength + gap equal
        /// units. For 3, 8 and gap 0.5 that is 8.5 units: the first part ends at 3 / 8.5, about
        /// 0.353 of the width. The second starts at 3.5 / 8.5, about 0.412.
        /// </summary>
        public static (IEnumerable<PointF>, IEnumerable<PointF>) SplitPolygon(IReadOnlyList<PointF> polygon, int lengthOfFirstWord, int totalLength, float gap = 0.5f)
        {
            Check.Positive(lengthOfFirstWord, "lengthOfFirstWord");
            Check.Positive(totalLength, "totalLength");
            Check.Condition(lengthOfFirstWord < totalLength, "Expected length of first word must be less than total length.");
            Check.Condition(polygon.Count == 4, "Input must be a sided polygon, a {0} sided polygon was found.", polygon.Count);
            float totalWithGap = (float)totalLength + gap;
            float unit = 1f / totalWithGap;
            float firstWordRatio = (float)lengthOfFirstWord * unit;
            float secondWordStartRatio = ((float)lengthOfFirstWord + gap) * unit;
            var (a, b, c, d) = (A: polygon[0], B: polygon[1], C: polygon[2], D: polygon[3]);
            PointF topEdge = EdgeVector(a, b);
            // The bottom edge runs D to C so that the same ratios cut it at the point matching the
            // top cut, even when the quadrilateral is skewed.
            PointF bottomEdge = EdgeVector(d, c);
            PointF firstTopEnd = Sum(a, Scale(topEdge, firstWordRatio));
            PointF secondTopStart = Sum(a, Scale(topEdge, secondWordStartRatio));
            PointF firstBottomEnd = Sum(d, Scale(bottomEdge, firstWordRatio));
            PointF secondBottomStart = Sum(d, Scale(bottomEdge, secondWordStartRatio));
            PointF[] firstPart = new PointF[4] { a, firstTopEnd, firstBottomEnd, d };
            PointF[] secondPart = new PointF[4] { secondTopStart, b, c, secondBottomStart };
            return (firstPart, secondPart);
        }

        internal static RectangleF FindBoundingBoxRectangleF(this IEnumerable<IEnumerable<PointF>> polygonList)
        {
            return polygonList.GetAllPoints().FindBoundingBoxRectangleF();
        }

        internal static RectangleF FindBoundingBoxRectangleF(this IEnumerable<PointF> points)
        {
            var (min, max) = FindMinMaxPoints(points);
            return new RectangleF(min.X, min.Y, max.X - min.X, max.Y - min.Y);
        }

        internal static IEnumerable<PointF> FindBoundingBoxPolygon(this IEnumerable<IEnumerable<PointF>> polygonList)
        {
            return polygonList.GetAllPoints().FindBoundingBoxPolygon();
        }

        /// <summary>
        /// Yields the corners as (minX,minY), (maxX,minY), (maxX,maxY), (minX,maxY). This is the
        /// top-left, top-right, bottom-right, bottom-left order that AddPolygonEdgesToBasis reads.
        /// It runs lazily, and empty input yields infinite coordinates.
        /// </summary>
        internal static IEnumerable<PointF> FindBoundingBoxPolygon(this IEnumerable<PointF> points)
        {
            var (min, max) = FindMinMaxPoints(points);
            yield return min;
            yield return new PointF(max.X, min.Y);
            yield return max;
            yield return new PointF(min.X, max.Y);
        }

        internal static IEnumerable<PointF> GetAllPoints(this IEnumerable<IEnumerable<PointF>> polygonList)
        {
            return polygonList.SelectMany((IEnumerable<PointF> polygon) => polygon);
        }

        internal static Matrix FindTransformationMatrix(this IEnumerable<IEnumerable<PointF>> polygonList)
        {
            return polygonList.Select((IEnumerable<PointF> polygon) => polygon.ToArray()).FindTransformationMatrix();
        }

        /// <summary>
        /// The first polygon seeds the axes with its summed horizontal and vertical edges; later
        /// ones are folded in by RefineBasisWithPolygonEdges. Both axes are then normalized,
        /// falling back to (1,0) and (0,1) if a sum is zero. Axes stored as the matrix rows map
        /// local (1,0) to basisX and (0,1) to basisY.
        /// </summary>
        internal static Matrix FindTransformationMatrix(this IEnumerable<PointF[]> polygonList)
        {
            PointF basisX = new PointF(0f, 0f);
            PointF basisY = new PointF(0f, 0f);
            bool isFirst = true;
            foreach (PointF[] polygon in polygonList)
            {
                Check.Condition(polygon.Length == 4, "Input must be a list of 4 sided polygons, a {0} sided polygon was found.", polygon.Length);
                if (isFirst)
                {
                    AddPolygonEdgesToBasis(ref basisX, ref basisY, polygon);
                    isFirst = false;
                }
                else
                {
                    RefineBasisWithPolygonEdges(ref basisX, ref basisY, polygon);
                }
            }
            MakeUnitVectorOrDefault(ref basisX, new PointF(1f, 0f));
            MakeUnitVectorOrDefault(ref basisY, new PointF(0f, 1f));
            CheckAndCorrectSmallAngles(ref basisX, ref basisY);
            return new Matrix(basisX.X, basisX.Y, basisY.X, basisY.Y, 0f, 0f);
        }

        /// <summary>
        /// Nearly parallel axes would make the matrix close to singular, so its inverse in
        /// MergePolygons would blow up. In that case basisX becomes the sum (under 30 degrees) or
        /// the difference (over 150 degrees) of the two axes. basisY is then replaced with basisX
        /// turned 90 degrees, (-y, x). Axes between these limits are left as they are.
        /// </summary>
        private static void CheckAndCorrectSmallAngles(ref PointF basisX, ref PointF basisY)
        {
            float cosAngle = DotProduct(basisX, basisY);
            if (cosAngle > _cosMinBasisAngle)
            {
                basisX.X += basisY.X;
                basisX.Y += basisY.Y;
            }
            else
            {
                if (!(cosAngle < 0f - _cosMinBasisAngle))
                {
                    return;
                }
                basisX.X -= basisY.X;
                basisX.Y -= basisY.Y;
            }
            MakeUnitVectorOrDefault(ref basisX, new PointF(1f, 0f));
            basisY.X = 0f - basisX.Y;
            basisY.Y = basisX.X;
        }

        /// <summary>
        /// Empty input returns min at positive infinity and max at negative infinity.
        /// </summary>
        internal static (PointF Min, PointF Max) FindMinMaxPoints(this IEnumerable<PointF> points)
        {
            PointF min = new PointF(float.PositiveInfinity, float.PositiveInfinity);
            PointF max = new PointF(float.NegativeInfinity, float.NegativeInfinity);
            foreach (PointF point in points)
            {
                min.X = Math.Min(min.X, point.X);
                min.Y = Math.Min(min.Y, point.Y);
                max.X = Math.Max(max.X, point.X);
                max.Y = Math.Max(max.Y, point.Y);
            }
            return (min, max);
        }

        internal static PointF[] TransformPoints(this IEnumerable<PointF> points, Matrix matrix)
        {
            PointF[] array = points.ToArray();
            matrix.TransformPoints(array);
            return array;
        }

        internal static void MakeUnitVectorOrDefault(ref PointF input, PointF defaultValue)
        {
            if (!TryMakeUnitVector(ref input))
            {
                input = defaultValue;
            }
        }

        internal static bool TryMakeUnitVector(ref PointF input)
        {
            float length = (float)Math.Sqrt(LengthSquared(input));
            // A zero vector has no direction, so false lets the caller substitute a default axis.
            if (length <= 0f)
            {
                return false;
            }
            input.X /= length;
            input.Y /= length;
            return true;
        }

        /// <summary>
        /// Sums both horizontal edges into basisX and both vertical edges into basisY, so a slight
        /// tilt in one edge is averaged with its opposite edge.
        /// </summary>
        private static void AddPolygonEdgesToBasis(ref PointF basisX, ref PointF basisY, PointF[] polygon)
        {
            var (topLeft, topRight, bottomRight, bottomLeft) = (polygon[0], polygon[1], polygon[2], polygon[3]);
            AddEdgeVector(ref basisX, topLeft, topRight);
            AddEdgeVector(ref basisX, bottomLeft, bottomRight);
            AddEdgeVector(ref basisY, topLeft, bottomLeft);
            AddEdgeVector(ref basisY, topRight, bottomRight);
        }

        /// <summary>
        /// The polygon's corners may be listed starting at a different corner, which would make its
        /// edges point against the running sums and shrink them. All four cyclic relabelings are
        /// tried. A labeling is kept only if it makes both sums longer than the best so far. If
        /// none does, the polygon adds nothing.
        /// </summary>
        private static void RefineBasisWithPolygonEdges(ref PointF basisX, ref PointF basisY, PointF[] polygon)
        {
            var (p0, p1, p2, p3) = (polygon[0], polygon[1], polygon[2], polygon[3]);
            PointF bestBasisX = basisX;
            PointF bestBasisY = basisY;
            float lengthSqrX = LengthSquared(bestBasisX);
            float lengthSqrY = LengthSquared(bestBasisY);
            for (int i = 0; i < 4; i++)
            {
                PointF candidateX = basisX;
                PointF candidateY = basisY;
                AddEdgeVector(ref candidateX, p0, p1);
                AddEdgeVector(ref candidateX, p3, p2);
                AddEdgeVector(ref candidateY, p0, p3);
                AddEdgeVector(ref candidateY, p1, p2);
                float candidateLengthSqrX = LengthSquared(candidateX);
                float candidateLengthSqrY = LengthSquared(candidateY);
                if (candidateLengthSqrX > lengthSqrX && candidateLengthSqrY > lengthSqrY)
                {
                    bestBasisX = candidateX;
                    bestBasisY = candidateY;
                    lengthSqrX = candidateLengthSqrX;
                    lengthSqrY = candidateLengthSqrY;
                }
                // Rotates the corner labels one step so the next pass treats the next corner as
                // the top-left.
                PointF first = p0;
                p0 = p1;
                p1 = p2;
                p2 = p3;
                p3 = first;
            }
            basisX = bestBasisX;
            basisY = bestBasisY;
        }

        private static void AddEdgeVector(ref PointF dest, PointF edgeBegin, PointF edgeEnd)
        {
            dest.X += edgeEnd.X - edgeBegin.X;
            dest.Y += edgeEnd.Y - edgeBegin.Y;
        }

        private static PointF EdgeVector(PointF edgeBegin, PointF edgeEnd)
        {
            PointF dest = new PointF(0f, 0f);
            AddEdgeVector(ref dest, edgeBegin, edgeEnd);
            return dest;
        }

        private static PointF Scale(PointF point, float scale)
        {
            return new PointF(point.X * scale, point.Y * scale);
        }

        private static float LengthSquared(PointF input)
        {
            return DotProduct(input, input);
        }

        private static float DotProduct(PointF a, PointF b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        private static PointF Sum(params PointF[] points)
        {
            float sumX = 0f;
            float sumY = 0f;
            foreach (PointF point in points)
            {
                sumX += point.X;
                sumY += point.Y;
            }
            return new PointF(sumX, sumY);
        }
    }
}
