using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using AForge.Math;
using UiPath.TorvaVio.ImageProcessing;

namespace UiPath.TorvaVio.TableProcessing
{
    internal static class TableProcessingUtils
    {
        /// <summary>
        /// Returns the detected lines followed by any inferred border lines, unsorted.
        /// </summary>
        public static ImmutableArray<int> FindBorderLines(Histogram histogram, Rectangle tableArea, ImmutableArray<int> lines, bool areLinesRows)
        {
            var extraLines = FindSurroundingGapLines(histogram, tableArea, lines, areLinesRows);
            return lines.AddRange(extraLines);
        }

        /// <summary>
        /// Tries to find a detected line between the gaps
        /// </summary>
        /// <param name="histogram">Histogram used to find the gaps.</param>
        /// <param name="tableArea">Area that greatly increased the chances that a gap means a table border.</param>
        /// <param name="lines">Lines detected already.</param>
        /// <param name="areLinesRows">Specifies whether the lines are rows or columns.</param>
        /// <returns>List of lines.</returns>
        private static ImmutableArray<int> FindSurroundingGapLines(Histogram histogram, Rectangle tableArea, ImmutableArray<int> lines, bool areLinesRows)
        {
            if (lines.IsDefaultOrEmpty)
            {
                return ImmutableArray<int>.Empty;
            }

            // With only one line, the first local minimum of the whole histogram is a border only
            // if it lies at least 18 px before the line, and the last only if it lies at least
            // 18 px after it; a nearer minimum is treated as that line itself and skipped.
            if (lines.Length < 2)
            {
                // find the single detected line
                var localMin = InflexionPointFinder.GetLocalMinima(ImmutableArray.Create(histogram.Values));
                if (!localMin.Any())
                {
                    return ImmutableArray<int>.Empty;
                }
                var first = localMin.First();
                var last = localMin.Last();

                var singleLineBorders = ImmutableArray.CreateBuilder<int>();
                if (lines[0] - first >= 18)
                {
                    singleLineBorders.Add(first);
                }

                if (last - lines[0] >= 18)
                {
                    singleLineBorders.Add(last);
                }

                return singleLineBorders.ToImmutable();
            }

            var resultBuilder = ImmutableArray.CreateBuilder<int>();

            // A leading border is added only if there are more than 9 px before the first line and
            // the first local minimum lies more than 9 px before it.
            if (IsThereSpaceBeforeTheFirstLine(lines.First()))
            {
                var localMinima = InflexionPointFinder.GetLocalMinima(histogram.Values.Take(lines.First()).ToImmutableArray());
                if (localMinima.Any() && lines.First() - localMinima.First() > 9)
                {
                    resultBuilder.Add(localMinima.First());
                }
            }

            if (IsThereSpaceAfterTheLastLine(tableArea, lines.Last(), areLinesRows))
            {
                var missingLinePosition = InflexionPointFinder.GetLocalMinima(histogram.Values.Skip(lines.Last()).ToImmutableArray());
                // Minima here are relative to the slice starting at the last line, so the offset
                // is added back. They must also be more than 9 px past it.
                if (missingLinePosition.Any() && missingLinePosition.Last() > 9)
                {
                    resultBuilder.Add(lines.Last() + missingLinePosition.Last());
                }
            }

            return resultBuilder.ToImmutable();
        }

        private static bool IsThereSpaceAfterTheLastLine(Rectangle tableArea, int lastLine, bool areLinesRows)
        {
            if (!areLinesRows)
            {
                // The table area is used here only for its width or height; tableArea.Left cancels
                // out, leaving width minus the last line.
                return (tableArea.Right - (tableArea.Left + lastLine)) > 9;
            }

            return (tableArea.Bottom - (tableArea.Top + lastLine)) > 9;
        }

        private static bool IsThereSpaceBeforeTheFirstLine(int firstLine)
        {
            const int minAllowedDist = 9;
            return firstLine > minAllowedDist;
        }
    }
}
