/*
 * Splits a document into single pages based on its content type. TIFF is split into frames by
 * TiffHandler, PDF into one-page documents by PdfHelper, and any other accepted image type is
 * treated as a single page passed through unchanged. Every public entry first rejects unsupported
 * content types with ArgumentException. TIFF is matched by exact content type, ignoring case,
 * before the PDF test. All new streams and PDF options come from the wrapped stream configuration,
 * so the caller controls how memory is allocated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UiPath.DocumentUnderstanding.Digitizer.Optimization.Processors;
using UiPath.DocumentUnderstanding.Digitizer.Digitization;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Splitting
{
    /// <summary>
    ///     Document splitter based on Docotic PDF the library for splitting operations  
    /// </summary>
    internal class DocoticDocumentSplitter : IDocumentSplitter
    {
        private readonly WrappedStreamConfiguration _streamConfiguration;

        internal DocoticDocumentSplitter(WrappedStreamConfiguration streamConfiguration)
        {
            // A configuration is required because every split path takes its stream manager or PDF
            // options from it.
            Check.NotNull(streamConfiguration, nameof(streamConfiguration));
            _streamConfiguration = streamConfiguration;
        }

        /// <inheritdoc />
        public Stream GetPageFromStream(Stream input, string inputContentType, int pageNumber)
        {
            // Page numbers are zero-based. For a plain image the input stream itself is returned,
            // not a new stream, and only page 0 is accepted.
            if (!CanHandleContentType(inputContentType))
            {
                throw new ArgumentException("Cannot handle input content type, expected pdf or valid image type");
            }

            if (ContentTypeUtilities.CompareStringsCaseInsensitive("image/tiff",
                inputContentType))
            {
                // The handler is disposed once the frame has been extracted; the returned frame
                // stream is handed to the caller.
                using (var tiffHandler = new TiffHandler(input, _streamConfiguration.AsStreamManager()))
                {
                    return tiffHandler.GetFrameAt(pageNumber);
                }
            }
            if (ContentTypeUtilities.IsPdfType(inputContentType))
            {
                return PdfHelper.GeneratePdfDocumentFromStream(input, pageNumber, _streamConfiguration.AsPdfOptions());
            }
            ValidatePageNumberParameterForImage(pageNumber);
            return input;
        }

        /// <inheritdoc />
        public int GetPageCount(Stream input, string inputContentType)
        {
            if (!CanHandleContentType(inputContentType))
            {
                throw new ArgumentException("Cannot handle input content type, expected pdf or valid image type");
            }

            if (ContentTypeUtilities.CompareStringsCaseInsensitive(
                "image/tiff", inputContentType))
            {
                using (var tiffHandler = new TiffHandler(input, _streamConfiguration.AsStreamManager()))
                {
                    return tiffHandler.GetPageCount();
                }
            }

            // Accepted images that are neither TIFF nor PDF always count as one page.
            return ContentTypeUtilities.IsPdfType(inputContentType)
                ? PdfHelper.GetPageCount(input, _streamConfiguration.AsPdfOptions())
                : 1;
        }

        /// <inheritdoc />
        public bool CanHandleContentType(string contentType)
        {
            return ContentTypeUtilities.IsValidImageType(contentType) ||
                   ContentTypeUtilities.IsPdfType(contentType);
        }

        private void ValidatePageNumberParameterForImage(int pageNumber)
        {
            if (pageNumber != 0)
            {
                throw new ArgumentException("Invalid pageNumber parameter. Valid value is 0 for images");
            }
        }

        /// <summary>
        /// Each page's content id is the document id followed by "-page-" and the zero-based index,
        /// so document "abc" yields "abc-page-0", "abc-page-1" and so on. A single image reuses the
        /// document's own stream.
        /// </summary>
        public IReadOnlyCollection<Content> GetAllPages(Content document)
        {
            if (!CanHandleContentType(document.ContentType))
            {
                throw new ArgumentException("Cannot handle input content type, expected pdf or valid image type");
            }

            if (ContentTypeUtilities.CompareStringsCaseInsensitive("image/tiff",
                document.ContentType))
            {
                return GetPagesFromTiff(document);
            }
            if (ContentTypeUtilities.IsPdfType(document.ContentType))
            {
                return GetPagesFromPdf(document);
            }

            return new[] { new Content(document.Stream, document.ContentType, GetPageContentId(document, 0), 0, true)};
        }

        /// <summary>
        /// If wrapping the frames in Content objects fails, every extracted frame stream is
        /// disposed before the exception is rethrown.
        /// </summary>
        private IReadOnlyCollection<Content> GetPagesFromTiff(Content document)
        {
            using (var tiffHandler = new TiffHandler(document.Stream, _streamConfiguration.AsStreamManager()))
            {
                var tiffPages = tiffHandler.GetAllFrames();
                try
                {
                    return tiffPages
                        .Select((p, i) => new Content(p, document.ContentType, GetPageContentId(document, i), i, true))
                        .ToArray();
                }
                catch
                {
                    if (tiffPages != null)
                    {
                        foreach (var page in tiffPages)
                        {
                            page?.Dispose();
                        }
                    }
                    throw;
                }
            }
        }

        private IReadOnlyCollection<Content> GetPagesFromPdf(Content document)
        {
            using (var pdfDoc = new BitMiracle.Docotic.Pdf.PdfDocument(document.Stream, _streamConfiguration.AsPdfOptions()))
            {
                // ToArray builds all per-page streams before any wrapping starts, so the catch
                // block below has a complete set to dispose if building the Content objects fails.
                var pdfDocuments = Enumerable.Range(0, pdfDoc.PageCount)
                    .Select(i => PdfHelper.GeneratePdfDocumentFromPage(pdfDoc, i, _streamConfiguration.AsPdfOptions()))
                    .ToArray();

                try
                {
                    return pdfDocuments
                        .Select((s, i) => new Content(s, document.ContentType, GetPageContentId(document, i), i, true))
                        .ToArray();
                }
                catch
                {
                    if (pdfDocuments != null)
                    {
                        foreach (var page in pdfDocuments)
                        {
                            page?.Dispose();
                        }
                    }
                    throw;
                }
            }
        }

        private static string GetPageContentId(Content content, int pageNumber)
        {
            return $"{content.ContentId}-page-{pageNumber}";
        }

        /// <summary>
        /// Returns pageCount frame streams starting at frame startIndex, using the configured
        /// stream manager.
        /// </summary>
        public IReadOnlyCollection<Stream> GetPagesFromTiff(Stream input, int startIndex, int pageCount)
        {
            using (var tiffHandler = new TiffHandler(input, _streamConfiguration.AsStreamManager()))
            {
                return tiffHandler.GetFrames(startIndex, pageCount);
            }
        }
    }
}
