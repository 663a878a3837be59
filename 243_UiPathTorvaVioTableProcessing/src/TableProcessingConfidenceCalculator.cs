using AForge.Math;
using System;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.ImageProcessing.HistogramProcessing;

namespace UiPath.TorvaVio.TableProcessing
{
    /// <summary>
    /// Scores a detected grid by how many lines sit at low-ink positions compared with the
    /// histogram's average.
    /// </summary>
    internal static class TableProcessingConfidenceCalculator
    {
        public static float ComputeConfidence(ImmutableArray<int> rows, ImmutableArray<int> columns, ImageHistograms histograms)
        {
            if (rows.Length < 2 || columns.Length < 2)
            {
                return 0;
            }

            var rowsValidityCoefficient = ComputeValidityCoefficient(rows, histograms.VerticalHistogram);
            var colsValidityCoefficient = ComputeValidityCoefficient(columns, histograms.HorizontalHistogram);
            
            var constantValueScaledThroughPenalty = ComputePenalty(rowsValidityCoefficient, colsValidityCoefficient);
            // Columns carry 70% of the weight. For example, rows at 0.5, columns at 1 and penalty
            // 0.9 give 0.9 × (0.7 + 0.15) = 0.765.
            var confidence = (float)Math.Round(constantValueScaledThroughPenalty * (0.7f * colsValidityCoefficient + 0.3f * rowsValidityCoefficient), 3);
            return confidence;
        }

        private static float ComputeValidityCoefficient(ImmutableArray<int> lines, Histogram histogram)
        {
            double histogramAverage = GetHistogramAverage(histogram);
            var validLines = GetNumberOfValidLines(lines, histogram, histogramAverage);

            // This is the share of lines judged valid, between 0 and 1; lines is never empty here
            // because of the length check above.
            return validLines / (float)lines.Length;
        }

        private static float ComputePenalty(float rowsValidityCoefficient, float columnsValidityCoefficient)
        {
            // The penalty drops further the more it matters: invalid columns cost more than
            // invalid rows, and both invalid costs the most.
            if (rowsValidityCoefficient < 1 && columnsValidityCoefficient < 1)
            {
                // both are invalid
                return 0.6f;
            }

            if (1 - rowsValidityCoefficient < 0.001f && columnsValidityCoefficient < 1)
            {
                // columns are invalid rows are valid
                return 0.7f;
            }

            if (rowsValidityCoefficient < 1 && 1 - columnsValidityCoefficient < 0.001f)
            {
                // rows are invalid columns are valid
                return 0.9f;
            }

            return 1f;
        }

        private static int GetNumberOfValidLines(ImmutableArray<int> lines, Histogram histogram, double averageHistogramValue)
        {
            var nrOfValid = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                var proximalWindow = GetProximalWindow(lines[i], histogram);
                var median = GetMedian(proximalWindow);
                // A line is valid when the median of its neighbourhood falls below the overall
                // average. Otherwise only the first or last line can still pass, through the
                // border check.
                if (averageHistogramValue > median)
                {
                    nrOfValid++;
                    continue;
                }

                if (IsViableBorderLine(i, lines, histogram, averageHistogramValue))
                {
                    nrOfValid++;
                }
            }

            return nrOfValid;
        }

        private static double GetHistogramAverage(Histogram histogram)
        {
            // The integer division by 255 happens before averaging, matching the units
            // GetProximalWindow uses.
            return histogram.Values.Average(v => v / 255);
        }

        private static ImmutableArray<int> GetProximalWindow(int line, Histogram histogram)
        {
            // The window is clamped at both ends, so near an edge it can shrink from 15 values to
            // 8.
            const int SidesLength = 7; // window is 2 * SidesLength + 1
            var min = (line - SidesLength) > 0 ? line - SidesLength : 0;
            var max = (line + SidesLength) < histogram.Values.Length ? line + SidesLength : histogram.Values.Length - 1;

            return histogram.Values.Skip(min).Take(max - min + 1).Select(v => v / 255).ToImmutableArray();
        }

        private static double GetMedian(ImmutableArray<int> values)
        {
            var sortedValues = values.Sort();
            var numberOfValues = sortedValues.Length;
            var halfIndex = numberOfValues / 2;
            // Integer division also truncates the even-length median: medians of 3 and 4 give 3.
            var median = (numberOfValues % 2 == 0) ? (sortedValues[halfIndex - 1] + sortedValues[halfIndex]) / 2 : sortedValues[halfIndex];

            return median;
        }

        // for some borders we have a situation in which we have 1 line with an average value of pixels
        // this could be a table row, but it could also be a line without any text, used as a separator
        // the proposed method to detect if it is a borderline or not, consists of splitting the histogram on the current position and check if we have text on the other side
        // also, the first and last lines are valid
        private static bool IsViableBorderLine(int position, ImmutableArray<int> lines, Histogram histogram, double averageHistogramValue)
        {
            // Only the outermost lines get this second chance; inner lines were already judged by
            // the window test.
            if (position != 0 && position != lines.Length - 1)
            {
                return false;
            }

            var currentPosition = lines[position];
            if (currentPosition == 0 || currentPosition == histogram.Values.Length - 1)
            {
                return true;
            }

            // The first line is compared with everything before it, the last with everything after
            // it. If that side is almost empty of ink, the line is treated as a border.
            var offset = position == 0 ? 0 : currentPosition + 1;
            var numberOfItems = position == 0 ? currentPosition : (histogram.Values.Length - 1) - currentPosition;
            var histogramSlice = histogram.Values.Skip(offset).Take(numberOfItems).Select(v => v / 255).ToImmutableArray();
            var valuesMedian = GetMedian(histogramSlice);
            // The slice may be empty when the last line sits just before the final index, and
            // GetMedian would then throw.
            return valuesMedian <= averageHistogramValue * 0.1;
        }
    }
}
