/*
 * Consistency checks of extraction results, or of raw text, against the text spans of the
 * tokenized document's pages.
 */
using System;
using System.Linq;
using System.Collections.Immutable;

using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal static class DataValidator
    {
        public static bool AreResultsBoundsMatching(ExtractedData results, TokenizedDocument dom)
        {
            if (results.LogicalDocument == null)
                return true;

            DocumentBounds docBounds = results.LogicalDocument.Bounds;
            // Rejects a range reaching past the page count before the pages are looked up by their
            // own PageIndex.
            if (docBounds.StartPage + docBounds.PageCount > dom.Pages.Length)
                return false;

            var extDocPageIndexes = Enumerable.Range(docBounds.StartPage, docBounds.PageCount);
            var pagesIndexesHashSet = dom.Pages.Select(p => p.PageIndex).ToImmutableHashSet();

            bool isExtractionInDomPages = extDocPageIndexes.All(extPageIndex => pagesIndexesHashSet.Contains(extPageIndex));
            if (!isExtractionInDomPages)
                return false;

            var startPage = dom.Pages.Single(p => p.PageIndex == docBounds.StartPage);
            // Single throws if several pages share the index. Example: StartPage 2 and PageCount 3
            // give end page 4.
            var endPage = dom.Pages.Single(p => p.PageIndex == (docBounds.StartPage + docBounds.PageCount - 1));
            if (startPage.IndexInText != docBounds.TextStartIndex)
                return false;

            // The text must run from the start page to the end of the end page: start page at 100,
            // end page at 250 with length 50, so TextLength must be 200.
            if (docBounds.TextLength != (endPage.IndexInText + endPage.TextLength - startPage.IndexInText))
                return false;

            return true;
        }

        public static bool TextLengthMatches(TokenizedDocument dom, string text)
        {
            // First and Last throw on a document with no pages.
            TokenizedPage first = dom.Pages.First();
            TokenizedPage last = dom.Pages.Last();

            return last.IndexInText + last.TextLength - first.IndexInText == text.Length;
        }
    }
}
