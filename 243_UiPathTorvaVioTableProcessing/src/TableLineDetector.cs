/*
 * Finds line positions in a histogram. It skips the search when the histogram's total is high
 * relative to the area. Otherwise it takes the intervals the interval calculator returns for the
 * height threshold, keeps those no longer than the width threshold, and reports the rounded center
 * of each.
 */
using AForge.Math;
using System.Collections.Generic;
using System;
using UiPath.TorvaVio.ImageProcessing.HistogramProcessing;
using System.Collections.Immutable;
using System.Linq;
using System.Drawing;

namespace UiPath.TorvaVio.TableProcessing
{
    internal static class TableLineDetector
    {
        public static ImmutableArray<int> FindLines(Histogram histogram, Rectangle tableArea, float lineHeightThreshold, float lineWidthThreshold)
        {
            return FindLineIntervalsEnumerable(histogram, tableArea, lineHeightThreshold, lineWidthThreshold).Select(c => (int)Math.Round(c.GetCenter())).ToImmutableArray();
        }

        private static IEnumerable<HistogramInterval> FindLineIntervalsEnumerable(Histogram histogram, Rectangle tableArea, float lineHeightThreshold, float lineWidthThreshold)
        {
            if (!AreThereLines(histogram, tableArea, histogramDensityThreshold: 0.4f))
            {
                return ImmutableArray<HistogramInterval>.Empty;
            }

            var intervals = HistogramIntervalCalculator.GetIntervals(histogram, lineHeightThreshold);
            // The width threshold is rounded up, so 8.2 allows intervals up to 9 long.
            var maxIntervalLength = (int)Math.Ceiling(lineWidthThreshold);
            return intervals.Where(c => c.Length <= maxIntervalLength);
        }

        private static bool AreThereLines(Histogram histogram, Rectangle tableArea, float histogramDensityThreshold)
        {
            return GetDensity(histogram, tableArea) < histogramDensityThreshold;
        }

        private static float GetDensity(Histogram horizontalHistogram, Rectangle tableArea)
        {
            // A TotalCount of 1,500 × 255 over a 100 × 50 area gives 0.3, which is below the 0.4
            // limit, so lines are searched.
            var histogramSum = horizontalHistogram.TotalCount / 255f;
            var areaSize = tableArea.Width * tableArea.Height;

            return histogramSum / areaSize;
        }
    }
}
