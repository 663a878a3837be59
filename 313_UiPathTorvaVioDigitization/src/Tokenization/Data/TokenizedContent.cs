/*
 * Pairs a document identifier with its tokenized document, and checks at construction that the
 * identifier is not empty.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Data
{
    internal sealed class TokenizedContent
    {
        public readonly string DocumentId;
        public readonly TokenDocument Tokenized;

        public TokenizedContent(string documentId, TokenDocument tokenized)
        {
            Check.NotEmpty(documentId, nameof(documentId));

            DocumentId = documentId;
            Tokenized = tokenized;
        }
    }
}
