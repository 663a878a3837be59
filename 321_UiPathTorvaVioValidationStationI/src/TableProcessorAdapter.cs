/*
 * Runs the table processor on one page's PDF bytes, after converting the requested table areas to
 * integer rectangles and the page tokens to boxes. It then maps each detected table to a result
 * holding its rows, columns, confidence and rotation.
 */
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;
using Rectangle = System.Drawing.Rectangle;

namespace UiPath.TorvaVio.ValidationStation.Integration.TableProcessing
{
    internal class TableProcessorAdapter : ITableProcessor
    {
        public ImmutableArray<TableProcessingResult> Process(PageWithTokens page, ImmutableArray<Box> tableAreas, string correlationId)
        {
            using (var pdf = new MemoryStream(page.Page))
            {
                var boundingBoxes = tableAreas.Select(b => new Rectangle((int) b.Left, (int) b.Top, (int) b.Width, (int) b.Height)).ToImmutableArray();
                var textTokens = page.Tokens.Select(t => Box.CreateUnchecked(t.Top, t.Left, t.Width, t.Height)).ToImmutableArray();

                // The results are turned into an array inside the using block, so they are built
                // while the stream is still open. CancellationToken.None means this call cannot be
                // cancelled.
                return global::UiPath.TorvaVio.TableProcessing.TableProcessor.Process(pdf, boundingBoxes, textTokens, page.ProcessingSource, correlationId, CancellationToken.None)
                    .Tables
                    .Select(t => new TableProcessingResult(t.Rows, t.Columns, t.Confidence, t.Rotation))
                    .ToImmutableArray();
            }
        }
    }
}
