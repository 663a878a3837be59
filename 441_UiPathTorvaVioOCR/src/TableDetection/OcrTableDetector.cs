using System.Collections.Immutable;
using System.Drawing;
using System.Threading;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.TableProcessing;

namespace UiPath.TorvaVio.OCR.TableDetection
{
    /// <summary>
    /// Finds the grid of tables on a page image with its recognised words, through the table
    /// processor: Detect searches the whole page, Process only the given table areas.
    /// </summary>
    internal sealed class OcrTableDetector : IOcrTableDetector
    {
        public TableProcessingResult Detect(PageWithTokens page, string correlationId)
        {
            Size pageSize;
            using (var image = Image.FromStream(page.GetPageStream()))
            {
                pageSize = image.Size;
            }

            return Process(page, ImmutableArray.Create(new Rectangle(Point.Empty, pageSize)), correlationId);
        }

        public TableProcessingResult Process(PageWithTokens page, ImmutableArray<Rectangle> tableArea, string correlationId)
        {
            using (var pageStream = page.GetPageStream())
            {
                return TableProcessor.Process(pageStream, tableArea, page.Tokens, page.ProcessingSource, correlationId, CancellationToken.None);
            }
        }
    }
}
