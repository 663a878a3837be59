/*
 * Base for keyword classifiers that turns a winning extracted value into a data point holding the
 * type id, document info and the text span of the given pages. It returns null when there are no
 * pages.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;

namespace UiPath.TorvaVio.DocumentClassification.Classification.KeywordClassification
{
    internal abstract class BaseDocumentClassifier
    {
        protected virtual DocumentTypeDataPoint CreateDocumentTypeDataPoint(TokenizedDocument document, ImmutableArray<TokenizedPage> pages, ExtractedValue extractedValue, string documentTypeId)
        {
            if (pages.IsDefaultOrEmpty)
            {
                return null;
            }

            return new DocumentTypeDataPoint(documentTypeId, document.DocumentId, document.ContentType, extractedValue.Reference, extractedValue.Confidence, extractedValue.OcrConfidence, GetDocumentBounds(pages));
        }

        protected virtual DocumentBounds GetDocumentBounds(ImmutableArray<TokenizedPage> pages)
        {
            // The span runs from the first page's text start to the last page's end; e.g. first at
            // 100 and last at 400 with length 50 gives length 350.
            return new DocumentBounds(pages.First().PageIndex, pages.Length, pages.First().IndexInText,
                pages.Last().IndexInText + pages.Last().TextLength - pages.First().IndexInText);
        }
    }
}
