/*
 * Routes one page to the table processor according to its content type. For PDF content it renders
 * the page named by tokens.PageNumber to a low-resolution TIFF and pairs that image with the
 * tokens. For image content the input stream itself is the page, and any other type throws
 * InvalidOperationException. The input stream stays open until the table processor has returned.
 */
using System.Collections.Immutable;
using System.IO;
using Box = UiPath.DocumentProcessing.Contracts.Box;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PDF
{
    internal class PdfTableProcessingDispatcher : IPdfTableProcessingDispatcher
    {
        private readonly ITableProcessor _tableProcessor;

        public PdfTableProcessingDispatcher(ITableProcessor tableDetector)
        {
            _tableProcessor = tableDetector;
        }

        public ImmutableArray<TableProcessingResult> Process(Content content, PageTokens tokens, ImmutableArray<Box> tableAreas)
        {
            using (var inputStream = content.GetStream())
            {
                if (content.ContentType.IsPdfType())
                {
                    using (Stream outputStream = new MemoryStream())
                    {
                        PdfHelper.DrawPageLowRes(inputStream, tokens.PageNumber, outputStream);
                        // The rendered image is rewound so PageWithTokens.Create reads it from the
                        // start.
                        outputStream.Seek(0, SeekOrigin.Begin);
                        var pageWithTokens = UiPath.TorvaVio.Data.PageWithTokens.Create(outputStream, tokens.Tokens, tokens.ProcessingSource);
                        return _tableProcessor.Process(pageWithTokens, tableAreas, tokens.CorrelationId);
                    }
                }

                if (content.ContentType.IsValidImageType())
                {
                    // An image holds a single page, so only page 0 is accepted.
                    Check.Condition(tokens.PageNumber == 0, "Invalid page number");
                    var pageWithTokens = UiPath.TorvaVio.Data.PageWithTokens.Create(inputStream, tokens.Tokens, tokens.ProcessingSource);
                    return _tableProcessor.Process(pageWithTokens, tableAreas, tokens.CorrelationId);
                }

                throw new System.InvalidOperationException("Unsupported content type " + content.ContentType);
            }
        }
    }
}
