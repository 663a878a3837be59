/*
 * Runs table detection on one page of a tokenized document. It splits every word on the page into
 * per-character boxes and wraps them, together with the page's processing source and a correlation
 * id, in a PageTokens. It hands that PageTokens and the requested table areas to the wrapped PDF
 * dispatcher and returns that dispatcher's results as they are.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.ValidationStation.Contracts;

namespace UiPath.TorvaVio.ValidationStation.Integration.TableProcessing
{
    internal class TableDispatcherAdapter : ITableProcessingDispatcher
    {
        private readonly IPdfTableProcessingDispatcher _dispatcher;

        public TableDispatcherAdapter(IPdfTableProcessingDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public ImmutableArray<TableProcessingResult> Process(Content content, TokenizedDocument document, int pageNumber, ImmutableArray<Box> tableAreas, OperationContext context)
        {
            // A page number equal to or past the page count is rejected before Pages is indexed.
            if (pageNumber >= document.Pages.Length)
            {
                throw new ArgumentException("Invalid page number");
            }

            var tokens = document.Pages[pageNumber].GetWordsInSections().SelectMany(GetBoxes).ToImmutableArray();
            var processingSource = document.Pages[pageNumber].ProcessingSource;
            // For document id X and page 2 the correlation id is "X.2".
            var correlationId = String.Format("{0}.{1}", document.DocumentId, pageNumber);
            var page = new PageTokens(pageNumber, tokens, processingSource, correlationId);

            return _dispatcher.Process(content, page, tableAreas);
        }

        private static IEnumerable<Box> GetBoxes(TokenizedWord word)
        {
            for (var i = 0; i < word.Text.Length; i++)
            {
                // Each character gets an equal slice of the word box. A word at Left 10, Width 30
                // with text "abc" yields boxes at Left 10, 20 and 30, each 10 wide, while an empty
                // text yields no boxes.
                var width = word.Box.Width / word.Text.Length;

                yield return Box.CreateUnchecked(word.Box.Top, word.Box.Left + i * width, width, word.Box.Height);
            }
        }
    }
}
