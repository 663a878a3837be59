/*
 * Helpers for TokenizedDocument. One tests whether two one-dimensional segments overlap, and the
 * other cuts the document text at the end of the first N pages.
 */
using UiPath.TorvaVio.Data.DocumentModel;
using System;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Data.Utils
{
    /// <summary>
    /// Utility methods for TokenizedDocument.
    /// </summary>
    static class TokenizedDocumentUtils
    {
        /// <summary>
        /// Returns true if the two given segmets overlap by at least 1 character.
        /// </summary>
        public static bool AreSegmentsOverlapping(int x1, int length1, int x2, int length2)
        {
            // Segments are treated as half-open ranges [x, x+length). For example, x1=0, length1=5
            // and x2=5 give 5 > 5, which is false, so touching segments do not overlap. With x2=4
            // the test is 5 > 4, which is true.
            return Math.Min(x1 + length1, x2 + length2) > Math.Max(x1, x2);
        }

        public static string GetTruncatedText(this TokenizedDocument document, string text, int maxPagesToSearch)
        {
            if (maxPagesToSearch <= 0 || document.Pages.Length == 0)
            {
                return string.Empty;
            }
            else
            {
                // The page count is capped at the number of pages. For example, maxPagesToSearch=3
                // on a two-page document uses page index 1. The substring then ends where that
                // page's text ends, measured from index 0 of text.
                var textPage = document.Pages[Math.Min(maxPagesToSearch, document.Pages.Length) - 1];
                return text.Substring(0, textPage.IndexInText + textPage.TextLength);
            }
        }

    }
}
