using System.Collections.Immutable;
using System.Linq;

using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    // This is an abstract reference to an extracted content value.
    // The actual text value of the content is not stored here, since that
    // can be fetched from the document DOM, and it could be resource intensive
    // to store it here as string in all cases.
    //
    internal partial class ContentReference
    {
        public readonly int TextStartIndex;
        public readonly int TextLength;
        public readonly ImmutableArray<ValueTokens> Tokens;

        // A special value of ContentReference used to represent Empty/Deleted ones.
        //
        public static readonly ContentReference Empty = new ContentReference(0, 0, ImmutableArray.Create<ValueTokens>());

        /// <summary>
        /// Zero index and length with tokens means a selection that has page positions but no place
        /// in the text.
        /// </summary>
        public bool IsCustomSelected => TextStartIndex == 0 && TextLength == 0 && !Tokens.IsEmpty;

        /// <summary>
        /// This matches Empty; any reference with zero index, zero length and no tokens counts as
        /// empty.
        /// </summary>
        public bool IsEmpty => TextStartIndex == 0 && TextLength == 0 && Tokens.IsEmpty;

        public ContentReference(int textStartIndex, int textLength, ImmutableArray<ValueTokens> tokens)
        {
            Check.Positive(textStartIndex, nameof(textStartIndex));
            Check.Positive(textLength, nameof(textLength));

            TextStartIndex = textStartIndex;
            TextLength = textLength;
            Tokens = tokens;
        }

        public ContentReference WithIndex(int textStartIndex, int textLength)
        {
            return new ContentReference(textStartIndex, textLength, Tokens);
        }

        public ContentReference DeRotate(Rotation rotation, int pageToRotate, Box pageSize)
        {
            // Only tokens on the rotated page change; the text range stays the same.
            var newTokens = Tokens
                .Select(t => (t.Page == pageToRotate) ? t.DeRotate(rotation, pageSize) : t)
                .ToImmutableArray();

            return new ContentReference(TextStartIndex, TextLength, newTokens);
        }

        public static ContentReference CreateReference(TokenizedDocument document, int indexInDocument, int length)
        {
            var pages = document.GetPages(indexInDocument, length);
            // One ValueTokens per page the range covers; for example, a range crossing from page 2
            // to page 3 gives two entries.
            var tokens = ImmutableArray.CreateRange(pages, p => CreateValueTokens(indexInDocument, length, p));

            return new ContentReference(indexInDocument, length, tokens);
        }

        private static ValueTokens CreateValueTokens(int indexInDocument, int length, TokenizedPage page)
        {
            var tokensWordInfo = page.GetWords(indexInDocument, length);
            // Throws when the range covers no word on a page that GetPages returned for it.
            Check.Condition(!tokensWordInfo.IsEmpty, "Unable to find any tokens for index {0} length {1} on page {2}", indexInDocument, length, page.PageIndex);

            return CreateFromWords(tokensWordInfo, page);
        }
    }
}
