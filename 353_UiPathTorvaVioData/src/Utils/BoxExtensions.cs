using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Utils
{
    /// <summary>
    /// Contains extensions methods for the <see cref="Box"/> class.
    /// </summary>
    internal static class BoxExtensions
    {
        /// <summary>
        /// Returns the vertical space between two boxes. If the first box overlaps the second
        /// in the vertical direction, the returned value will be 0. Otherwise, the value will be
        /// positive (first box is positioned above the other) or negative (first box is positioned
        /// below the other).
        /// </summary>
        /// <param name="thisBox">The current box.</param>
        /// <param name="other">The other box.</param>
        public static double VerticalSpaceBetween(this Box thisBox, Box other)
        {
            if (thisBox.IsVerticallyOverlapping(other))
            {
                return 0;
            }
            else if (PrecisionComparer.GreaterOrEqual(other.Top, thisBox.Bottom))
            {
                return other.Top - thisBox.Bottom;
            }
            else
            {
                return thisBox.Top - other.Bottom;
            }
        }

        /// <summary>
        /// Returns the horizontal space between two boxes. If the first box overlaps the second
        /// in the horizontal direction, the returned value will be 0. Otherwise, the value will be
        /// positive (first box is positioned to the left of the other) or negative (first box is positioned
        /// to the right of the other).
        /// </summary>
        /// <param name="thisBox">The current box.</param>
        /// <param name="other">The other box.</param>
        public static double HorizontalSpaceBetween(this Box thisBox, Box other)
        {
            if (thisBox.IsHorizontallyOverlapping(other))
            {
                return 0;
            }
            else if (PrecisionComparer.GreaterOrEqual(other.Left, thisBox.Right))
            {
                return other.Left - thisBox.Right;
            }
            else
            {
                return thisBox.Left - other.Right;
            }
        }

        /// <summary>
        /// Divides instead of multiplying: a factor of 2 halves every coordinate and size. A factor
        /// of zero yields infinite values, which the unchecked, unrounded creation does not reject.
        /// </summary>
        public static Box Scale(this Box thisBox, double horizontalScalingFactor, double verticalScalingFactor)
        {
            return Box.CreateUncheckedWithNoRounding(
                thisBox.Top / verticalScalingFactor,
                thisBox.Left / horizontalScalingFactor,
                thisBox.Width / horizontalScalingFactor,
                thisBox.Height / verticalScalingFactor);
        }

        /// <summary>
        /// Grows each side by factor times the size on that axis. Example: width 100 with factor
        /// 0.1 gives left - 10 and width 120. When left or top is clamped at 0, the size stays
        /// fully enlarged, so the box extends further on the far side.
        /// </summary>
        public static Box Enlarge(this Box thisBox, double factor)
        {
            var marginHorizontal = thisBox.Width * factor;
            var marginVertical = thisBox.Height * factor;
            var left = thisBox.Left - marginHorizontal;
            var top = thisBox.Top - marginVertical;

            if (left < 0) 
            {
                left = 0;
            }

            if (top < 0)
            {
                top = 0;
            }

            return Box.CreateUnchecked(top, left, thisBox.Width + 2 * marginHorizontal, thisBox.Height + 2 * marginVertical);
        }

        public static Rectangle ToRectangle(this Box thisBox)
        {
            // Each edge value is rounded on its own, so Right in the Rectangle can differ by one
            // from the rounded box right.
            return new Rectangle((int)Math.Round(thisBox.Left), (int)Math.Round(thisBox.Top), (int)Math.Round(thisBox.Width), (int)Math.Round(thisBox.Height));
        }
        
        /// <returns>Vertical distance between this box and other.</returns>
        public static double VerticalDistanceTo(this Box thisBox, Box other)
        {
            // Measures only from this bottom to the other top, not the nearest edges, and the
            // result is never negative.
            return Math.Abs(thisBox.Bottom - other.Top);
        }

        /// <returns>True if the boxes are vertically overlapping.</returns>
        private static bool IsVerticallyOverlapping(this Box thisBox, Box other, double epsilon = double.Epsilon)
        {
            return thisBox.GetVerticalOverlap(other) > epsilon;
        }

        /// <returns>True if the boxes are horizontally overlapping.</returns>
        public static bool IsHorizontallyOverlapping(this Box thisBox, Box other, double epsilon = double.Epsilon)
        {
            return thisBox.GetHorizontalOverlap(other) > epsilon;
        }

        /// <returns>True if the boxes are overlapping by at least <paramref name="minimumPercent"/>.</returns>
        /// <remarks>
        /// The minimum the overlapping percentage is relative to the area of the smaller box. As such, the
        /// criteria for considering that two boxes are overlapping is more relaxed and will be inclusive to
        /// the case when one box is completely within the other but the two don't have the same exact dimensions.
        /// </remarks>
        public static bool IsOverlapping(this Box thisBox, Box other, double minimumPercent = 0.95)
        {
            var verticalOverlap = thisBox.GetVerticalOverlap(other);

            if (Math.Abs(verticalOverlap) < double.Epsilon)
            {
                return false;
            }

            var horizontalOverlap = thisBox.GetHorizontalOverlap(other);

            if (Math.Abs(horizontalOverlap) < double.Epsilon)
            {
                return false;
            }
            
            // A zero threshold reduces the check to any positive overlap on both axes.
            if (Math.Abs(minimumPercent) < double.Epsilon)
            {
                return true;
            }

            var overlapArea = verticalOverlap * horizontalOverlap;
            // Compared against the smaller area, so a small box fully inside a large one passes.
            var minArea = Math.Min(thisBox.Area, other.Area);

            return PrecisionComparer.GreaterOrEqual(overlapArea, minArea * minimumPercent);
        }

        /// <returns>True if the boxes are overlapping by at least <paramref name="minimumOverlapPercent"/>.</returns>
        /// <remarks>
        /// The minimum overlapping percentage calculation is relative to the area of each box. As such, the
        /// criteria for considering that two boxes are overlapping is more strict and will be exclusive to
        /// the case when one box is completely within the other but the two don't have the same exact dimensions.
        /// A <see cref="Box"/> as a measure of an ocr word depends on the ocr, meaning that two boxes that correspond
        /// to the same actual word may not have the exact same dimensions.
        /// </remarks>
        public static bool IsSameBox(this Box thisBox, Box other, double minimumOverlapPercent = 0.95)
        {
            var verticalOverlap = thisBox.GetVerticalOverlap(other);

            if (Math.Abs(verticalOverlap) < double.Epsilon)
            {
                return false;
            }

            var horizontalOverlap = thisBox.GetHorizontalOverlap(other);

            if (Math.Abs(horizontalOverlap) < double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(minimumOverlapPercent) < double.Epsilon)
            {
                return true;
            }

            var overlapArea = verticalOverlap * horizontalOverlap;
            var correspondingOverlap = thisBox.Area * minimumOverlapPercent;

            // Both areas must be covered, so a small box inside a large one fails unless the sizes
            // are close.
            return PrecisionComparer.GreaterOrEqual(overlapArea, correspondingOverlap) &&
                PrecisionComparer.GreaterOrEqual(overlapArea, other.Area * minimumOverlapPercent);
        }

        /// <returns>The horizontal overlap between <paramref name="thisBox"/> and <paramref name="other"/>.</returns>
        public static double GetHorizontalOverlap(this Box thisBox, Box other)
        {
            var minRight = Math.Min(thisBox.Right, other.Right);
            var maxLeft = Math.Max(thisBox.Left, other.Left);
            return Math.Max(0, minRight - maxLeft);
        }

        /// <returns>The vertical overlap between <paramref name="thisBox"/> and <paramref name="other"/>.</returns>
        public static double GetVerticalOverlap(this Box thisBox, Box other)
        {
            var minBottom = Math.Min(thisBox.Bottom, other.Bottom);
            var maxTop = Math.Max(thisBox.Top, other.Top);
            return Math.Max(0, minBottom - maxTop);
        }

        /// <returns>The overlap percentage between <paramref name="thisBox"/> and <paramref name="other"/>.</returns>
        /// <remarks>
        /// The percentage is calculated relative to the area of the smaller box.
        /// </remarks>
        public static double GetOverlapPercentage(this Box thisBox, Box other)
        {
            var verticalOverlap = thisBox.GetVerticalOverlap(other);
            var horizontalOverlap = thisBox.GetHorizontalOverlap(other);
            var overlapArea = verticalOverlap * horizontalOverlap;
            var minArea = Math.Min(thisBox.Area, other.Area);
            // Divides by zero when either box has zero area, which gives NaN or infinity.
            return overlapArea / minArea;
        }

        /// <returns>True if <paramref name="thisBox"/> contains the point relative to the anchor (top left) corner.</returns>
        /// <remarks>
        /// The calculation is inclusive, meaning that a point lying on any of the borders of the box will be considered contained.
        /// </remarks>
        public static bool Contains(this Box thisBox, double top, double left)
        {
            return PrecisionComparer.LessOrEqual(thisBox.Top, top) &&
                PrecisionComparer.LessOrEqual(top, thisBox.Bottom) &&
                PrecisionComparer.LessOrEqual(thisBox.Left, left) &&
                PrecisionComparer.LessOrEqual(left, thisBox.Right);
        }

        /// <returns>True if <paramref name="thisBox"/> contains <paramref name="smallerBox"/>.</returns>
        /// <remarks>
        /// The calculation is done to the precision given and is inclusive, meaning that boxes having the same boundaries
        /// will be considered contained in each other.
        /// </remarks>
        public static bool Contains(this Box thisBox, Box smallerBox, double precision = double.Epsilon)
        {
            return PrecisionComparer.LessOrEqual(thisBox.Top, smallerBox.Top, precision) &&
                PrecisionComparer.LessOrEqual(thisBox.Left, smallerBox.Left, precision) &&
                PrecisionComparer.GreaterOrEqual(thisBox.Bottom, smallerBox.Bottom, precision) &&
                PrecisionComparer.GreaterOrEqual(thisBox.Right, smallerBox.Right, precision);
        }

        /// <returns>True if <paramref name="thisBox"/> overlaps both vertically and horizontally with <paramref name="other"/>.</returns>
        public static bool Intersects(this Box thisBox, Box other)
        {
            // Touching edges have zero overlap, so boxes that only touch do not intersect.
            return thisBox.IsVerticallyOverlapping(other) && thisBox.IsHorizontallyOverlapping(other);
        }

        public static Box Transform(this Box thisBox, Matrix matrix)
        {
            // Box.None is returned untouched so that the sentinel never goes through the matrix.
            if (thisBox == Box.None)
            {
                return thisBox;
            }

            // All four corners are transformed because a rotation or skew can move any corner to
            // an extreme. The result is the axis-aligned bounding box of the transformed corners.
            // Coordinates are narrowed to float for PointF.
            var p1 = new PointF((float)thisBox.Left, (float)thisBox.Top);
            var p2 = new PointF((float)thisBox.Left, (float)thisBox.Bottom);
            var p3 = new PointF((float)thisBox.Right, (float)thisBox.Top);
            var p4 = new PointF((float)thisBox.Right, (float)thisBox.Bottom);

            var points = new[] { p1, p2, p3, p4 };
            matrix.TransformPoints(points);
            var xMin = points.Min(p => p.X);
            var xMax = points.Max(p => p.X);
            var yMin = points.Min(p => p.Y);
            var yMax = points.Max(p => p.Y);

            return Box.CreateUnchecked(yMin, xMin, xMax - xMin, yMax - yMin);
        }

        public static Polygon ToPolygon(this Box rect)
        {
            // A box with zero area has no polygon, and the method returns null, so callers must
            // handle null.
            if (rect.Width * rect.Height == 0)
            {
                return null;
            }
            return new Polygon(new[]
            {
                new PointF((float)rect.Left, (float)rect.Top),
                new PointF((float)rect.Right, (float)rect.Top),
                new PointF((float)rect.Right, (float)rect.Bottom),
                new PointF((float)rect.Left, (float)rect.Bottom),
            });
        }

        /// <returns>True if the vertical overlap percentage between the boxes is greater or equal than <paramref name="minimumPercent"/> (0.95 by default).</returns>
        public static bool HasVerticalOverlapPercent(this Box box, Box other, double minimumPercent = 0.95)
        {
            var overlap = box.GetVerticalOverlap(other);
            var min = Math.Min(box.Bottom - box.Top, other.Bottom - other.Top);
            // Below 5 units of overlap the smaller height is reduced by 10%, so the required ratio
            // is easier to reach for short words.
            if (overlap < 5)
            {
                // Small ocr words can have a big difference in height due to the ocr bias
                return PrecisionComparer.GreaterOrEqual(overlap / (min * 0.9), minimumPercent);
            }

            return PrecisionComparer.GreaterOrEqual(overlap / min, minimumPercent);
        }

        public static Box DeRotate(this Box box, Rotation rotation, double pageWidth, double pageHeight)
        {
            switch (rotation)
            {
                case Rotation.Rotate90:
                    return box.Rotate(Rotation.Rotate270, pageWidth, pageHeight);
                case Rotation.Rotate180:
                    return box.Rotate(Rotation.Rotate180, pageWidth, pageHeight);
                case Rotation.Rotate270:
                    return box.Rotate(Rotation.Rotate90, pageWidth, pageHeight);
            }

            return box;
        }

        /// <summary>
        /// Maps a box to its position after the page is rotated clockwise by the given angle.
        /// pageWidth and pageHeight are the page size before rotation. For 90 and 270 degrees,
        /// width and height swap. Any other rotation returns the box as is.
        /// </summary>
        public static Box Rotate(this Box box, Rotation rotation, double pageWidth, double pageHeight)
        {
            switch (rotation)
            {
                case Rotation.Rotate90:
                    // Example: with a page height of 1000, a box at top 100, left 50, height 20
                    // and width 200 becomes top 50, left 880, width 20, height 200.
                    return Box.CreateUnchecked(box.Left, pageHeight - box.Bottom, box.Height, box.Width);
                case Rotation.Rotate180:
                    return Box.CreateUnchecked(pageHeight - box.Bottom, pageWidth - box.Right, box.Width, box.Height);
                case Rotation.Rotate270:
                    return Box.CreateUnchecked(pageWidth - box.Right, box.Top, box.Height, box.Width);
            }

            return box;
        }

        /// <summary>
        /// Calculates the covering rectangle of all boxes.
        /// </summary>
        public static Box Union(this IEnumerable<Box> boxes)
        {
            var minTop = double.MaxValue;
            var minLeft = double.MaxValue;
            var maxRight = double.MinValue;
            var maxBottom = double.MinValue;

            foreach (var box in boxes)
            {
                // Boxes with no height are skipped so that empty or degenerate word boxes do not
                // stretch the union.
                if (box.Height > 0)
                {
                    minTop = Math.Min(minTop, box.Top);
                    minLeft = Math.Min(minLeft, box.Left);
                    maxRight = Math.Max(maxRight, box.Right);
                    maxBottom = Math.Max(maxBottom, box.Bottom);
                }
            }

            var width = maxRight - minLeft;
            var height = maxBottom - minTop;

            // If no box has a positive height, the sentinels stay at MaxValue and MinValue and
            // their difference overflows to infinity. An empty sequence therefore gives Box.None.
            if (double.IsInfinity(height) || double.IsInfinity(width))
            {
                return Box.None;
            }

            // A union with zero width or height is also reported as Box.None instead of as a
            // degenerate box.
            if (Math.Abs(height) < double.Epsilon || Math.Abs(width) < double.Epsilon)
            {
                return Box.None;
            }

            return Box.CreateUnchecked(minTop, minLeft, width, height);
        }
    }
}
