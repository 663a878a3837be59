/*
 * Finds row lines of a cropped table from its vertical histogram and drops the result when too few
 * lines appear for the table's height. It then adds edge lines found in the gaps and sorts.
 */
using AForge.Math;
using System;
using System.Collections.Immutable;
using System.Drawing;
using static UiPath.TorvaVio.TableProcessing.TableProcessingUtils;

namespace UiPath.TorvaVio.TableProcessing.Rows
{
    internal static class LineRowDetector
    {
        public static ImmutableArray<int> FindRows(Histogram verticalHistogram, Rectangle tableArea, Size originalImageSize, HistogramDebugRender tableDebugRender)
        {
            var rows = FindRows(verticalHistogram, tableArea, originalImageSize);
            return FindBorderLines(verticalHistogram, tableArea, rows, areLinesRows: true).Sort();
        }

        private static ImmutableArray<int> FindRows(Histogram verticalHistogram, Rectangle tableArea, Size originalImageSize)
        {
            var rows = TableLineDetector.FindLines(verticalHistogram, tableArea, tableArea.Width * 0.8f, originalImageSize.Height / 300f);
            // Integer division: a 600-pixel-tall area needs at least 2 rows, while an area under
            // 280 pixels is never rejected.
            if (rows.Length < tableArea.Height / 280)
            {
                return ImmutableArray<int>.Empty;
            }

            return rows;
        }
    }
}
