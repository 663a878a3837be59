/*
 * Finds the runs of histogram positions whose value, divided by 255, exceeds a threshold and
 * returns each run as an inclusive HistogramInterval. FindIntersectionProfile lazily emits the
 * start and end position of every run in order. GetIntervals materialises that sequence, and
 * ToIntervals pairs consecutive elements into intervals.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms
{
    internal static class HistogramIntervalCalculator
    {
        public static ImmutableArray<HistogramInterval> GetIntervals(Histogram histogram, float threshold)
        {
            Check.Positive(threshold, "Threshold must be positive");
            // For positions 2,3,4,8,10,11 above the threshold, the profile is 2,4,8,8,10,11 and
            // the intervals are [2,4], [8,8] and [10,11].
            return FindIntersectionProfile(histogram, 0, histogram.Values.Length, threshold).ToImmutableArray()
                .ToIntervals().ToImmutableArray();
        }

        private static IEnumerable<int> FindIntersectionProfile(Histogram histogram, int lowerLimit,
            int upperLimit, float threshold)
        {
            // Values are integer-divided by 255 before the strict comparison: with threshold 2.5,
            // a value of 765 gives 3 and counts, while 700 gives 2 and does not.
            var histogramPointsAboveThreshold = histogram.Values.Select((v, i) => new {Value = v / 255, Position = i})
                .Where(a => a.Position >= lowerLimit && a.Position <= upperLimit)
                .Where(a => a.Value > threshold)
                .Select(a => a.Position)
                .ToImmutableArray();

            // When no position is above the threshold, the profile is empty and so no intervals
            // are produced.
            if (!histogramPointsAboveThreshold.Any())
            {
                yield break;
            }

            if (histogramPointsAboveThreshold.Length == 1)
            {
                // A single position is a run of length one, so it is emitted as both start and
                // end.
                yield return histogramPointsAboveThreshold.Single();
                yield return histogramPointsAboveThreshold.Single();
                yield break;
            }

            // First point is always part of the top profile
            yield return histogramPointsAboveThreshold.First();

            // If first point of interval is not first position, add it to top profile (otherwise it was already added as previous last point)
            if (histogramPointsAboveThreshold[1] - histogramPointsAboveThreshold[0] > 1)
            {
                yield return histogramPointsAboveThreshold.First();
            }

            for (var i = 1; i < histogramPointsAboveThreshold.Length - 1; i++)
            {
                // A gap of more than one position before or after a point marks a run boundary; an
                // isolated point such as 8 in 4,8,10 is both a start and an end, and is emitted
                // twice.
                var intervalStarts = histogramPointsAboveThreshold[i] - histogramPointsAboveThreshold[i - 1] > 1;
                var intervalEnds = histogramPointsAboveThreshold[i + 1] - histogramPointsAboveThreshold[i] > 1;

                if (intervalStarts)
                {
                    yield return histogramPointsAboveThreshold[i];
                }

                if (intervalEnds)
                {
                    yield return histogramPointsAboveThreshold[i];
                }
            }

            // If last point of interval is not last position, add it to top profile
            if (histogramPointsAboveThreshold[histogramPointsAboveThreshold.Length - 1] -
                histogramPointsAboveThreshold[histogramPointsAboveThreshold.Length - 2] > 1)
            {
                yield return histogramPointsAboveThreshold.Last();
            }

            // Last point is always part of the top profile
            yield return histogramPointsAboveThreshold.Last();
        }

        private static IEnumerable<HistogramInterval> ToIntervals(this ImmutableArray<int> intersectionProfile)
        {
            // This holds for every profile built above, since each run contributes exactly one
            // start and one end.
            Check.Condition(intersectionProfile.Length % 2 == 0,
                "Intersection profile must have even number of elements");
            for (var i = 0; i < intersectionProfile.Length; i += 2)
            {
                yield return new HistogramInterval(intersectionProfile[i], intersectionProfile[i + 1]);
            }
        }
    }
}
