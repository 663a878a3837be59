/*
 * Declares a synchronous contract that turns table areas on one page of a tokenized document into
 * table results.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Tables;

namespace UiPath.TorvaVio.ValidationStation.Contracts
{
    internal interface ITableProcessingDispatcher
    {
        /// <summary>
        /// Both the area list and the result list are immutable arrays.
        /// </summary>
        ImmutableArray<TableProcessingResult> Process(Content content, TokenizedDocument document, int pageNumber, ImmutableArray<Box> tableAreas, OperationContext context);
    }
}
