/*
 * Contract that turns a page's content, its tokens and a set of table boxes into an immutable
 * array of table processing results.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;

using System.Collections.Immutable;

namespace UiPath.TorvaVio.PDF
{
    internal interface IPdfTableProcessingDispatcher
    {
        ImmutableArray<TableProcessingResult> Process(Content content, PageTokens tokens, ImmutableArray<Box> tableAreas);
    }
}
