/*
 * Contract for processing tables on a page with tokens, given table boxes and a correlation id,
 * returning immutable table processing results.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;

namespace UiPath.TorvaVio.PDF
{
    internal interface ITableProcessor
    {
        ImmutableArray<TableProcessingResult> Process(PageWithTokens page, ImmutableArray<Box> tableAreas, string correlationId);
    }
}
