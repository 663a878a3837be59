/*
 * Splits a run of lines into groups at large vertical gaps. FindVerticalSpacingBreak picks a break
 * value from the run's gap statistics, or returns -1 when no gap stands out, in which case the
 * lines stay one group. Otherwise a line starts a new group when its gap to the previous line is
 * at least the break. In every branch except the one returning the average, the break must also
 * reach 30% of the smallest line height.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.Utils;
using Box = UiPath.DocumentProcessing.Contracts.Box;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class LinesBySpacing
    {
        public static ImmutableArray<LineGroup> GroupByVerticalSpacing(ImmutableArray<Line> lines)
        {
            // A single line is returned directly, because the break computation needs at least two
            // lines.
            if (lines.Length == 1)
            {
                return ImmutableArray.Create(new LineGroup(lines));
            }

            var spaceBreak = FindVerticalSpacingBreak(lines);
            if (spaceBreak < 0)
            {
                return ImmutableArray.Create(new LineGroup(lines));
            }

            var result = ImmutableArray.CreateBuilder<LineGroup>();
            var currentGroup = ImmutableArray.CreateBuilder<Line>();
            currentGroup.Add(lines[0]);

            for (int i = 1; i < lines.Length; i++)
            {
                var line = lines.ElementAt(i);
                if (!AreSameGroup(currentGroup, line, spaceBreak))
                {
                    result.Add(new LineGroup(currentGroup.ToImmutable()));
                    // ToImmutable copied the lines into the group, so the builder can be cleared
                    // and reused.
                    currentGroup.Clear();
                }

                currentGroup.Add(line);
            }

            result.Add(new LineGroup(currentGroup.ToImmutable()));

            return result.ToImmutable();
        }

        private static bool AreSameGroup(ImmutableArray<Line>.Builder currentGroup, Line line, double spaceBreak)
        {
            // The test is strict, so a gap exactly equal to the break starts a new group.
            var spaceBetween = line.Box.VerticalSpaceBetween(currentGroup.Last().Box);
            return spaceBetween < spaceBreak;
        }

        private static double FindVerticalSpacingBreak(ImmutableArray<Line> lines)
        {
            if (lines.Length <= 1)
            {
                throw new ArgumentException("lines should have at least 2 elements", nameof(lines));
            }

            const double divisor = 0.3;
            var minLineHeight = FindMinHeight(lines);

            var threshold = minLineHeight * divisor;

            var array = GetVerticalSpaceBetween(lines);
            // With exactly two gaps and one of them small, the larger gap is the break if it
            // passes the threshold. Example: with a minimum height of 10 the threshold is 3, so
            // gaps [1,8] give 8 and gaps [1,2] give -1.
            if (array.Length == 2 && array.Min() < threshold)
            {
                var b = array.Max();
                if (b > threshold)
                {
                    return b;
                }

                return -1;
            }

            var average = array.Average();

            var stdDeviation = array.StdDev();
            // Evenly spaced lines produce no break. Example: gaps [4,4,5] have a mean of 4.33 and
            // a deviation of 0.47, which is below 1.52, so the result is -1.
            if (stdDeviation < average * .35)
            {
                return -1;
            }

            // When the mean plus the deviation exceeds the tallest line's height, the mean itself
            // is used as the break.
            if (average + stdDeviation > FindMaxHeight(lines))
            {
                return average;
            }

            Array.Sort(array);
            // If the gap at the 90th percentile is below 1, nearly all lines touch or overlap. The
            // first gap above 1 is then used if it reaches the threshold. FirstOrDefault yields 0
            // when there is none, and 0 fails any positive threshold.
            if (array[(int)(array.Length * 0.9)] < 1)
            {
                var a = array.FirstOrDefault(s => s > 1);
                if (a >= threshold)
                {
                    return a;
                }

                return -1;
            }

            // Otherwise the break is the smallest gap above 80% of the mean plus the deviation. If
            // no gap qualifies, space stays 0 and fails any positive threshold.
            var requiredThreshold = (average + stdDeviation) * .8;
            var space = 0d;
            foreach (var current in array)
            {
                if (current > requiredThreshold)
                {
                    space = current;
                    break;
                }
            }

            if (space >= threshold)
            {
                return space;
            }

            return -1;
        }


        private static double FindMaxHeight(ImmutableArray<Line> lines)
        {
            // Starts at double.MinValue so that any line height replaces it.
            double result = double.MinValue;
            foreach (var line in lines)
            {
                if (line.Box.Height > result)
                {
                    result = line.Box.Height;
                }
            }

            return result;
        }

        private static double FindMinHeight(ImmutableArray<Line> lines)
        {
            double result = double.MaxValue;
            foreach (var line in lines)
            {
                if (line.Box.Height < result)
                {
                    result = line.Box.Height;
                }
            }

            return result;
        }

        /// <summary>
        /// Gaps are measured between neighbouring lines in their given order, so the result has one
        /// fewer entry than there are lines.
        /// </summary>
        private static double[] GetVerticalSpaceBetween(ImmutableArray<Line> group)
        {
            var array = new double[group.Length - 1];
            Box last = group.First().Box;
            for (int i = 1; i < group.Length; i++)
            {
                array[i - 1] = group[i].Box.VerticalSpaceBetween(last);
                last = group[i].Box;
            }

            return array;
        }
    }
}
