/*
 * Immutable page range and text span of a logical document within the tokenized document.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    /// <summary>
    /// AreResultsBoundsMatching requires pages StartPage through StartPage + PageCount - 1 to exist
    /// and the text span to cover exactly those pages.
    /// </summary>
    internal struct DocumentBounds
    {
        public readonly int StartPage;
        public readonly int PageCount;
        public readonly int TextStartIndex;
        public readonly int TextLength;

        public DocumentBounds(int startPage, int pageCount, int textStartIndex, int textLength)
        {
            Check.Positive(startPage, nameof(startPage));
            Check.AbsolutePositive(pageCount, nameof(pageCount));
            Check.Positive(textStartIndex, nameof(textStartIndex));
            Check.AbsolutePositive(textLength, nameof(textLength));

            StartPage = startPage;
            PageCount = pageCount;
            TextStartIndex = textStartIndex;
            TextLength = textLength;
        }
    }
}
