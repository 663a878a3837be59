/*
 * Splits a histogram into runs of consecutive bins whose scaled value exceeds a threshold.
 * FindIntersectionProfile emits the first and last position of each run as a flat list, and
 * ToIntervals pairs that list into HistogramInterval values.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AForgeMath = AForge.Math;
using UiPath.TorvaVio.Utils;


namespace UiPath.TorvaVio.ImageProcessing.HistogramProcessing
{
    internal static class HistogramIntervalCalculator
    {
        /// <param name="histogram">grayscale image histogram, e.g. <see cref="HorizontalIntensityStatistics.Gray" /></param>
        /// <param name="threshold">from 0 to 255 that shows what means to include pixel with specified intensity</param>
        public static ImmutableArray<HistogramInterval> GetIntervals(AForgeMath.Histogram histogram, float threshold)
        {
            Check.Positive(threshold, "Threshold must be positive");
            
            // Passing Values.Length as the upper limit lets every bin through the position filter.
            var result = FindIntersectionProfile(histogram, 0, histogram.Values.Length, threshold).ToImmutableArray();
            return ToIntervals(result).ToImmutableArray();
        }

        private static IEnumerable<int> FindIntersectionProfile(AForgeMath.Histogram histogram,
            int lowerLimit,
            int upperLimit,
            float threshold
        )
        {
            // Values are int, so v / 255 is integer division: a bin of 600 scores 2, which passes
            // a threshold of 1.5 but not 2.
            var histogramPointsAboveThreshold = histogram.Values
                .Select((v, i) => new {Value = v / 255, Position = i})
                .Where(a => a.Position >= lowerLimit && a.Position <= upperLimit)
                .Where(a => a.Value > threshold)
                .Select(a => a.Position)
                .ToImmutableArray();

            if (!histogramPointsAboveThreshold.Any())
            {
                yield break;
            }

            // A single qualifying bin is emitted twice so it still forms a one-bin interval and
            // the list length stays even.
            if (histogramPointsAboveThreshold.Length == 1)
            {
                yield return histogramPointsAboveThreshold.Single();
                yield return histogramPointsAboveThreshold.Single();
                yield break;
            }
            
            yield return histogramPointsAboveThreshold.First();
            
            // If the first bin is separated from the second by a gap, it also closes its own run.
            // Positions 2, 5, 6 give 2, 2, 5, 6, which becomes [2,2] and [5,6].
            if (histogramPointsAboveThreshold[1] - histogramPointsAboveThreshold[0] > 1)
            {
                yield return histogramPointsAboveThreshold.First();
            }
            
            // An interior bin emits itself when a gap lies before it (run start) and again when a
            // gap follows it (run end), so an isolated bin appears twice. Positions 2, 3, 4, 7, 9,
            // 10 give 2, 4, 7, 7, 9, 10, which becomes [2,4], [7,7], [9,10].
            for (var i = 1; i < histogramPointsAboveThreshold.Length - 1; i++)
            {
                var intervalBegins = histogramPointsAboveThreshold[i] - histogramPointsAboveThreshold[i-1] > 1;
                var intervalEnds = histogramPointsAboveThreshold[i+1] - histogramPointsAboveThreshold[i] > 1;
                
                if (intervalBegins)
                {
                    yield return histogramPointsAboveThreshold[i];
                }
                        
                if (intervalEnds)
                {
                    yield return histogramPointsAboveThreshold[i];
                }
            }
            
            if (histogramPointsAboveThreshold[histogramPointsAboveThreshold.Length - 1] - histogramPointsAboveThreshold[histogramPointsAboveThreshold.Length - 2] > 1)
            {
                yield return histogramPointsAboveThreshold.Last();
            }
            
            yield return histogramPointsAboveThreshold.Last();
        }

        private static IEnumerable<HistogramInterval> ToIntervals(ImmutableArray<int> intersectionProfile)
        {
            // Pairs consecutive entries as start and end. The generator emits one start and one
            // end per run, so the length is even.
            Check.Condition(intersectionProfile.Length % 2 == 0, "Intersection profile must have even number of elements");
            
            for (var i = 0; i < intersectionProfile.Length; i += 2)
            {
                yield return new HistogramInterval(intersectionProfile[i], intersectionProfile[i + 1]);
            }
        }
    }
}
