/*
 * Produces and stores an optimized PDF for a document through a content provider.
 * GenerateOptimizedPdf returns early when the provider already holds an optimized PDF. Otherwise
 * it loads the original content and the tokenized document model, passes both to the one processor
 * that accepts the original's content type, and stores the result as application/pdf content.
 * Failures inside the try block, such as a missing original or no matching processor, are traced
 * with the document id and rethrown wrapped in PdfOptimizationFailedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PDF.Optimization.Exceptions;
using UiPath.TorvaVio.PDF.Optimization.Processors;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PDF.Optimization
{
    internal sealed class DefaultOptimizedPdfBuilder : IOptimizedPdfContentBuilder
    {
        private readonly IContentProvider _store;
        private readonly IEnumerable<IProcessor> _processors;

        public DefaultOptimizedPdfBuilder(IContentProvider store, IEnumerable<IProcessor> processors)
        {
            _store = store;
            _processors = processors;
        }

        public async Task GenerateOptimizedPdf(OperationContext context)
        {
            // The license check runs before the try block, so its failure reaches the caller
            // without the PdfOptimizationFailedException wrapper.
            Check.Condition(PdfLicenseManager.HasValidLicense(), "PDF Library should have a valid license");
            try
            {
                // Returning here means repeated calls for the same context do no work once a
                // result has been stored.
                if (_store.HasOptimizedPdf(context))
                {
                    return;
                }

                var original = await _store.GetOriginal(context).ConfigureAwait(false);
                if (original == null)
                {
                    throw new FileNotFoundException("Original input file was not found");
                }

                var model = await _store.GetDom(context).ConfigureAwait(false);
                var optimizedPdfContent = await CreateOptimizedPdf(original, model, context).ConfigureAwait(false);
                // A null result means the processor reported that it produced nothing, and nothing
                // is stored then.
                if (optimizedPdfContent != null)
                {
                    await _store.StoreOptimizedPdf(optimizedPdfContent, context).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("[{0}] Error trying to create optimized pdf: {1}", context.DocumentId, ex);
                throw new PdfOptimizationFailedException("Error trying to create optimized pdf", ex);
            }
        }

        /// <summary>
        /// Returns null when the processor returns false. Otherwise the content is built from the
        /// optimized stream while both streams are still open, and both streams are disposed when
        /// the method leaves the using blocks.
        /// </summary>
        private async Task<Content> CreateOptimizedPdf(Content original, TokenizedDocument document, OperationContext context)
        {
            var processor = FindProcessor(original);
            using (var originalStream = original.GetStream())
            using (var optimizedPdfStream = new MemoryStream())
            {
                if (!await processor.CreateOptimizedPdf(originalStream, optimizedPdfStream, document, context).ConfigureAwait(false))
                {
                    return null;
                }

                return await Content.CreateContentFromStreamAsync(
                    context,
                    optimizedPdfStream,
                    "application/pdf").ConfigureAwait(false);
            }
        }

        private IProcessor FindProcessor(Content content)
        {
            // SingleOrDefault throws InvalidOperationException when more than one processor
            // accepts the type, so each content type must match exactly one processor. When none
            // matches, the explicit exception below is thrown.
            var processor = _processors.SingleOrDefault(p => p.CanProcess(content.ContentType));
            if (processor == null)
            {
                throw new InvalidOperationException("Unable to find a content processor for type " + content.ContentType);
            }

            return processor;
        }
    }
}
