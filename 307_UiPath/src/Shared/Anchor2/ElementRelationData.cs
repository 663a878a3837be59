using System;
using System.Drawing;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// Where a target sits relative to an anchor and how far apart they are: inside it (when the
    /// anchor holds most of the target), beside it (left or right, when their vertical extents
    /// overlap enough), above or below it (when their horizontal extents overlap enough), or in no
    /// direction. Only the directions that the options' factors name are looked for. The distance
    /// is the gap between the facing edges, or between the centers when there is no direction.
    /// </summary>
    internal class ElementRelationData
    {
        private ElementRelationData(RelationAlignmentType alignmentType, double distance)
        {
            AlignmentType = alignmentType;
            Distance = distance;
        }

        public RelationAlignmentType AlignmentType { get; }

        public double Distance { get; }

        public static ElementRelationData Create(IRelationOptions options, Area target, Area anchor)
        {
            var provider = options?.Provider ?? DefaultThresholdProvider.Instance;
            var factors = options?.Factors ?? PositionFactors.Default;
            Rectangle t = target.Region, a = anchor.Region;

            var targetArea = (double)t.Width * t.Height;
            var common = Rectangle.Intersect(t, a);
            if (targetArea > 0 && (double)common.Width * common.Height / targetArea >= provider.OverlapContainsThreshold)
            {
                return new ElementRelationData(RelationAlignmentType.Inside, 0);
            }

            var threshold = provider.AlignmentOverlapThreshold;
            if (Overlap(t.Top, t.Bottom, a.Top, a.Bottom) >= threshold)
            {
                if ((factors & PositionFactors.Right) != 0 && Center(t).X > Center(a).X)
                {
                    return new ElementRelationData(RelationAlignmentType.Right, Math.Max(0, t.Left - a.Right));
                }
                if ((factors & PositionFactors.Left) != 0 && Center(t).X < Center(a).X)
                {
                    return new ElementRelationData(RelationAlignmentType.Left, Math.Max(0, a.Left - t.Right));
                }
            }

            if (Overlap(t.Left, t.Right, a.Left, a.Right) >= threshold)
            {
                if ((factors & PositionFactors.Up) != 0 && Center(t).Y < Center(a).Y)
                {
                    return new ElementRelationData(RelationAlignmentType.Above, Math.Max(0, a.Top - t.Bottom));
                }
                if ((factors & PositionFactors.Down) != 0 && Center(t).Y > Center(a).Y)
                {
                    return new ElementRelationData(RelationAlignmentType.Below, Math.Max(0, t.Top - a.Bottom));
                }
            }

            var dx = Center(t).X - Center(a).X;
            var dy = Center(t).Y - Center(a).Y;
            return new ElementRelationData(RelationAlignmentType.None, Math.Sqrt(dx * dx + dy * dy));
        }

        /// <summary>
        /// How much two extents overlap, as a share of the shorter one.
        /// </summary>
        private static double Overlap(int start1, int end1, int start2, int end2)
        {
            var shorter = Math.Min(end1 - start1, end2 - start2);
            if (shorter <= 0)
            {
                return 0;
            }
            return Math.Max(0, Math.Min(end1, end2) - Math.Max(start1, start2)) / (double)shorter;
        }

        private static PointF Center(Rectangle r) => new PointF(r.Left + r.Width / 2f, r.Top + r.Height / 2f);
    }
}
