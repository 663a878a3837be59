/*
 * Finds column lines of a cropped table from its horizontal histogram and adds edge lines found in
 * the gaps outside them, returning positions relative to the crop.
 */
using AForge.Math;
using System.Collections.Immutable;
using System.Drawing;
using static UiPath.TorvaVio.TableProcessing.TableProcessingUtils;

namespace UiPath.TorvaVio.TableProcessing.Columns
{
    internal static class LineColumnDetector
    {
        public static ImmutableArray<int> FindColumns(Histogram horizontalHistogram, Rectangle tableArea, Size originalImageSize, HistogramDebugRender tableDebugRender)
        {
            var columns = FindLineColumns(horizontalHistogram, tableArea, originalImageSize);
            // Sorting is needed because the edge lines are appended after the detected ones.
            return FindBorderLines(horizontalHistogram, tableArea, columns, areLinesRows: false).Sort();
        }

        private static ImmutableArray<int> FindLineColumns(Histogram horizontalHistogram, Rectangle tableArea, Size originalImageSize)
        {
            // A height of 200 gives 150; a height of 80 gives 48.8.
            var lineHeightThreshold = tableArea.Height > 100 ? tableArea.Height * 0.75f : tableArea.Height * 0.61f;

            return TableLineDetector.FindLines(horizontalHistogram, tableArea, lineHeightThreshold, originalImageSize.Width / 300f);
        }
    }
}
