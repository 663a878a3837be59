/*
 * Contract for table processing on a page with tokens, either from the page alone or within given
 * table rectangles, tagged with a correlation id.
 */
using System.Collections.Immutable;
using System.Drawing;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.TableProcessing;

namespace UiPath.TorvaVio.OCR.TableDetection
{
    internal interface IOcrTableDetector
    {
        TableProcessingResult Detect(PageWithTokens page, string correlationId);

        TableProcessingResult Process(PageWithTokens page, ImmutableArray<Rectangle> tableArea, string correlationId);
    }
}
