/*
 * Holds the root of the tokenized document model, which is a document id, content type, total text
 * length and its pages. Each page, section, word group and word records its span of the document
 * text as a start offset and a length. Lookups by text range filter on that span.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    internal sealed class TokenizedDocument
    {
        public readonly string DocumentId;
        public readonly string ContentType;
        public readonly int Length;
        public readonly ImmutableArray<TokenizedPage> Pages;
        public readonly List<Metadata> DocumentMetadata;

        /// <summary>
        /// Metadata is optional and stays null when omitted. All other arguments are validated
        /// through Check before any field is set.
        /// </summary>
        public TokenizedDocument(string documentId, string contentType, int length, ImmutableArray<TokenizedPage> pages, List<Metadata> documentMetadata = null)
        {
            Check.NotEmpty(documentId, nameof(documentId));
            Check.NotEmpty(contentType, nameof(contentType));
            Check.Positive(length, nameof(length));
            // A default (uninitialized) array and an empty array are both rejected, so a document
            // always has at least one page.
            Check.Condition(!pages.IsDefaultOrEmpty, nameof(pages));

            DocumentId = documentId;
            ContentType = contentType;
            Length = length;
            Pages = pages;
            DocumentMetadata = documentMetadata;
        }

        public ImmutableArray<TokenizedPage> GetPages(int indexInDocument, int length)
        {
            // This keeps every page whose span from IndexInText over TextLength overlaps the
            // requested range. Pages stay in their stored order, and a range that overlaps no page
            // gives an empty array.
            return Pages.Where(p => TokenizedDocumentUtils.AreSegmentsOverlapping(p.IndexInText, p.TextLength, indexInDocument, length)).ToImmutableArray();
        }
    }
}
