/*
 * Represents an inclusive range of histogram positions with its length, and offers distance,
 * overlap, centre and merge operations on such ranges. The static Merge walks an interval list in
 * order and joins neighbours that lie closer than a threshold, using DistanceTo and the instance
 * Merge.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms
{
    internal struct HistogramInterval
    {
        /// <summary>
        /// Built through the private constructor, so it skips the checks and has Length 0, while a
        /// validated interval always has Length of at least 1.
        /// </summary>
        public static readonly HistogramInterval Empty = new HistogramInterval(0, 0, 0);

        public readonly int LowerLimit;
        public readonly int UpperLimit;
        public readonly int Length;

        private HistogramInterval(int lowerLimit, int upperLimit, int length)
        {
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
            Length = length;
        }

        /// <summary>
        /// Both limits are inclusive, so 3 to 7 gives Length 5. The chained constructor sets the
        /// fields before the checks run, and a failed check stops construction.
        /// </summary>
        public HistogramInterval(int lowerLimit, int upperLimit)
            : this(lowerLimit, upperLimit, upperLimit - lowerLimit + 1)
        {
            Check.Condition(upperLimit >= lowerLimit, "Invalid interval");
            Check.Positive(lowerLimit, nameof(lowerLimit));
            Check.Positive(upperLimit, nameof(upperLimit));
        }

        public int DistanceTo(HistogramInterval other)
        {
            // Touching endpoints count as overlap, so [2,5] and [5,8] are 0 apart.
            if (IsOverlapping(other))
            {
                return 0;
            }

            // Here other lies to the right: [2,5] and [8,10] are 3 apart, and the adjacent [2,5]
            // and [6,8] are 1 apart.
            if (other.LowerLimit >= UpperLimit)
            {
                return other.LowerLimit - UpperLimit;
            }

            // Otherwise other lies to the left, and the gap is measured from its upper end.
            return LowerLimit - other.UpperLimit;
        }

        public float DistanceTo(float coordinate)
        {
            if (coordinate >= LowerLimit && coordinate <= UpperLimit)
            {
                return 0;
            }

            // Distance to the nearer end: for [2,5] a coordinate of 7.5 gives 2.5.
            return Math.Min(Math.Abs(LowerLimit - coordinate), Math.Abs(UpperLimit - coordinate));
        }

        public float GetCenter()
        {
            // Float division keeps the half: [2,5] has centre 3.5.
            return (LowerLimit + UpperLimit) / 2f;
        }

        public HistogramInterval Merge(HistogramInterval other)
        {
            var lower = Math.Min(LowerLimit, other.LowerLimit);
            var upper = Math.Max(UpperLimit, other.UpperLimit);
            // Spans both intervals and any gap between them: [2,5] with [8,10] gives [2,10].
            return new HistogramInterval(lower, upper);
        }

        public static IEnumerable<HistogramInterval> Merge(ImmutableArray<HistogramInterval> intervals, float threshold)
        {
            // As an iterator, this check, like the rest of the body, runs only when enumeration
            // begins, not when Merge is called.
            Check.NotEmpty(intervals, nameof(intervals));
            var prev = intervals.First();
            foreach (var interval in intervals.Skip(1))
            {
                // Only the running merged interval and the next entry in array order are compared.
                // With threshold 2, the input [1,3], [4,6], [10,12] gives [1,6] (gap 1) and then
                // [10,12] (gap 4).
                if (prev.DistanceTo(interval) < threshold)
                {
                    prev = prev.Merge(interval);
                }
                else
                {
                    yield return prev;
                    prev = interval;
                }
            }

            // The last accumulated interval is emitted after the loop, so a one-element input
            // yields that element.
            yield return prev;
        }

        public bool IsOverlapping(HistogramInterval other)
        {
            return Math.Min(UpperLimit, other.UpperLimit) - Math.Max(LowerLimit, other.LowerLimit) >= 0;
        }
    }
}
