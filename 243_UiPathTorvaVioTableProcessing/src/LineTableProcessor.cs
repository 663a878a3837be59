/*
 * Turns the histograms of one cropped, binarized table area into a table. The row and column
 * detectors supply line positions, and a size check rejects tables with too few lines. A
 * confidence score is then computed from the lines and histograms, and the result is shifted into
 * image coordinates.
 */
using AForge.Math;
using UiPath.TorvaVio.TableProcessing.Columns;
using UiPath.TorvaVio.TableProcessing.Rows;
using UiPath.TorvaVio.ImageProcessing.HistogramProcessing;
using UiPath.TorvaVio.ImageProcessing;
using System.Collections.Immutable;
using System.Drawing;

namespace UiPath.TorvaVio.TableProcessing
{
    internal static class LineTableProcessor
    {
        public static ProcessedTable ProcessTable(ImageHistograms histograms, Rectangle tableArea, Size originalImageSize, HistogramDebugRender debugRender, string correlationId)
        {
            var rows = FindRows(originalImageSize, tableArea, histograms, debugRender);
            var columns = FindColumns(originalImageSize, tableArea, histograms, debugRender);

            // Fewer than three rows or columns is reported as ProcessedTable.Empty rather than as
            // a partial grid.
            if (!IsValid(rows, columns))
            {
                return ProcessedTable.Empty;
            }

            var confidence = TableProcessingConfidenceCalculator.ComputeConfidence(rows, columns, histograms);

            // Detection ran on the crop, so adding tableArea.Left and Top converts positions back
            // to the full image; a row at 12 in an area whose Top is 300 becomes 312.
            return ProcessedTable.Create(rows, columns, confidence, UiPath.DocumentProcessing.Contracts.Dom.Rotation.Rotation000, tableArea.Left, tableArea.Top);
        }

        private static ImmutableArray<int> FindRows(Size originalImageSize, Rectangle tableArea, ImageHistograms histograms, HistogramDebugRender tableDebugRender)
        {
            return LineRowDetector.FindRows(histograms.VerticalHistogram, tableArea, originalImageSize, tableDebugRender);
        }

        private static ImmutableArray<int> FindColumns(Size originalImageSize, Rectangle tableArea, ImageHistograms histograms, HistogramDebugRender tableDebugRender)
        {
            return LineColumnDetector.FindColumns(histograms.HorizontalHistogram, tableArea, originalImageSize, tableDebugRender);
        }

        private static bool IsValid(ImmutableArray<int> rows, ImmutableArray<int> columns)
        {
            if (columns.Length <= 2 || rows.Length <= 2)
            {
                return false;
            }

            return true;
        }
    }
}
