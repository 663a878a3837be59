/*
 * Immutable holder of one page's token boxes together with its page number, the source its tokens
 * came from and a correlation id. PdfTableProcessingDispatcher uses it to render that page and
 * pass the tokens to table processing.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.PDF
{
    internal class PageTokens
    {
        public readonly int PageNumber;
        public readonly ImmutableArray<Box> Tokens;
        public readonly ProcessingSource ProcessingSource;
        public readonly string CorrelationId;

        public PageTokens(int pageNumber, ImmutableArray<Box> tokens, ProcessingSource processingSource, string correlationId)
        {
            PageNumber = pageNumber;
            Tokens = tokens;
            ProcessingSource = processingSource;
            CorrelationId = correlationId;
        }
    }
}
