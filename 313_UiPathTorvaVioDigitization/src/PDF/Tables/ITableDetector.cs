using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;

namespace UiPath.TorvaVio.Digitization.PDF.Tables
{
    /// <summary>
    /// Finds tables on a page of positioned words.
    /// </summary>
    internal interface ITableDetector
    {
        /// <summary> Gets the table candidates and process them.</summary>
        /// <param name="page">PdfPage containing just words with layout information as input (it will not modify it).</param>
        ImmutableArray<TableProcessingResult> Detect(PageWithTokens page, string correlationId);
        /// <summary>
        /// Processes only the given table areas instead of detecting candidates.
        /// </summary>
        ImmutableArray<TableProcessingResult> Process(PageWithTokens page, ImmutableArray<Box> tableAreas, string correlationId);
    }
}
