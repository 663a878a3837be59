/*
 * Entry point for table structure detection. It decodes a page image and measures its skew. Then,
 * for each requested table area, it crops and binarizes the area, builds histograms and runs
 * line-based detection. Tables that come back too small are dropped, and the rest form the result
 * in the order of their areas.
 */
using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;
using UiPath.TorvaVio.TableProcessing.Columns;
using UiPath.TorvaVio.TableProcessing.Rows;
using UiPath.TorvaVio.ImageProcessing.HistogramProcessing;
using UiPath.TorvaVio.ImageProcessing;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Drawing;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using System.Threading;

namespace UiPath.TorvaVio.TableProcessing
{
    internal static class TableProcessor
    {
        public static TableProcessingResult Process(Stream imageStream, ImmutableArray<Rectangle> tableAreas, ImmutableArray<Box> tokens, ProcessingSource tokenizationOrigin, string id, CancellationToken token)
        {
            using (var image = new Bitmap(imageStream))
            {
                var skewAngle = SkewAngleDetector.Detect(image, tokenizationOrigin);

                // The image is disposed when this using ends, which works because the inner
                // Process builds every table with ToImmutableArray before returning.
                return Process(new ImageData(image, id, skewAngle), tableAreas, token);
            }
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "The images are disposed after processing tables.")]
        public static TableProcessingResult Process(ImageData image, ImmutableArray<Rectangle> tableAreas, CancellationToken token)
        {
            if (tableAreas.IsEmpty)
            {
                return TableProcessingResult.Empty;
            }

            // Cancellation is checked once, before any area is processed.
            token.ThrowIfCancellationRequested();

            // The indexed Select overload supplies each area's position, which becomes part of the
            // correlation id.
            return new TableProcessingResult(tableAreas.Select(ProcessTable).Where(IsValid).ToImmutableArray());

            ProcessedTable ProcessTable(Rectangle tableArea, int tableAreaIndex)
            {
                // The crop is disposed after LineTableProcessor returns; only the line positions
                // outlive it.
                using (var croppedBitmap = Preprocessing.CropAndPreprocess(image, tableArea))
                {
                    string correlationId = $"{image.Id}.{tableAreaIndex}";
                    var histograms = ImageHistograms.Create(croppedBitmap);

                    var tableDebugRender = new HistogramDebugRender(croppedBitmap, $"TableProcessor.{correlationId}");
                    var tableDebugRender2 = new HistogramDebugRender(croppedBitmap, $"LineTableProcessor.{correlationId}");
                    return LineTableProcessor.ProcessTable(histograms, tableArea, image.Size, tableDebugRender2, correlationId);
                }
            }

            bool IsValid(ProcessedTable result)
            {
                // ProcessedTable.Empty has no rows, so tables rejected by LineTableProcessor fall
                // out here.
                return result.Rows.Length >= 2 && result.Columns.Length >= 3 && (result.Rows.Length + result.Columns.Length) >= 6;
            }
        }
    }
}
