/*
 * Value type for a closed range of histogram positions, with both limits included and Length =
 * UpperLimit - LowerLimit + 1. It gives distances to another interval or to a coordinate, a
 * center, a pairwise union, a greedy merge over a sequence by gap size, and the histogram values
 * the range covers.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.Contracts;
using System.Linq;
using UiPath.TorvaVio.Utils;
using AForgeMath = AForge.Math;

namespace UiPath.TorvaVio.ImageProcessing.HistogramProcessing
{
    internal struct HistogramInterval
    {
        /// <summary>
        /// Built through the private constructor, so it skips the checks and has Length 0, not the
        /// 1 the public constructor would compute for [0,0].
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
        /// Length is derived from the inclusive limits, so [3,7] has Length 5.
        /// </summary>
        public HistogramInterval(int lowerLimit, int upperLimit)
            : this(lowerLimit, upperLimit, upperLimit - lowerLimit + 1)
        {
            Check.Condition(upperLimit >= lowerLimit, "Invalid interval");
            Check.Positive(lowerLimit, nameof(lowerLimit));
            Check.Positive(upperLimit, nameof(upperLimit));
        }

        /// <summary>
        /// Calculates distance to other interval.
        /// </summary>
        /// <returns>0 when this and other are overlapping.</returns>
        public int DistanceTo(HistogramInterval other)
        {
            if (IsOverlapping(other))
            {
                return 0;
            }
            
            // The intervals do not overlap, so the other lies wholly after or before this one.
            // [2,5] to [8,10] gives 8 - 5 = 3, and adjacent [2,5] and [6,9] give 1.
            if (other.LowerLimit >= UpperLimit)
            {
                return other.LowerLimit - UpperLimit;
            }
            
            return LowerLimit - other.UpperLimit;
        }

        /// <summary>
        /// Returns 0 if <paramref name="coordinate" /> in specified in the interval.
        /// </summary>
        public float DistanceTo(float coordinate)
        {
            if (coordinate >= LowerLimit && coordinate <= UpperLimit)
            {
                return 0;
            }
            
            // Distance to the nearer limit, so 7.5 against [2,5] gives 2.5.
            return System.Math.Min(System.Math.Abs(LowerLimit - coordinate), System.Math.Abs(UpperLimit - coordinate));
        }
        
        public float GetCenter()
        {
            // Float division keeps the half, so [2,5] gives 3.5.
            return (LowerLimit + UpperLimit) / 2f;
        }
        
        public HistogramInterval Merge(HistogramInterval other)
        {
            // The union spans any gap between the two, so [0,2] with [4,5] gives [0,5].
            var lowerLimit = System.Math.Min(LowerLimit, other.LowerLimit);
            var upperLimit = System.Math.Max(UpperLimit, other.UpperLimit);
            
            return new HistogramInterval(lowerLimit, upperLimit);
        }

        /// <summary>
        /// This is a lazy iterator, so the non-empty check runs when enumeration starts and not at
        /// the call. Intervals are taken in the given order, and each is compared only with the
        /// running merged interval. For [0,2], [4,5], [10,12] with threshold 3, it yields [0,5]
        /// (gap 2) and then [10,12] (gap 5).
        /// </summary>
        public static IEnumerable<HistogramInterval> Merge(
            ImmutableArray<HistogramInterval> intervals, 
            float threshold
        )
        {
            Check.NotEmpty(intervals, nameof(intervals));

            var current = intervals.First();

            foreach (var interval in intervals.Skip(1))
            {
                if (current.DistanceTo(interval) < threshold)
                {
                    current = current.Merge(interval);
                }
                else
                {
                    yield return current;
                    current = interval;
                }
            }
            
            yield return current;
        }
        
        /// <summary>
        /// Checks whether interval overlap this one. 
        /// </summary>
        public bool IsOverlapping(HistogramInterval other)
        {
            // A shared end point counts as overlap: [2,5] and [5,8] give 5 - 5 = 0.
            return System.Math.Min(UpperLimit, other.UpperLimit) - System.Math.Max(LowerLimit, other.LowerLimit) >= 0;
        }
        
        [Pure]
        public ImmutableArray<int> ValuesInInterval(AForgeMath.Histogram histogram)
        {
            // Copies Length values from histogram.Values starting at LowerLimit. An interval that
            // reaches past the end of the array makes this throw.
            return ImmutableArray.Create(histogram.Values, LowerLimit, UpperLimit - LowerLimit + 1);
        }
    }
}
