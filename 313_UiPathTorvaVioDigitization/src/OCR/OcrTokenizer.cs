/*
 * Runs OCR over image content and turns the result into raw pages. Tokenize picks the path: a TIFF
 * is split into its pages, each OCR'd separately and tagged with its index, while any other image
 * becomes a single page task. All paths end in TokenizeAsync. It sends the image to the engine,
 * runs table detection on the character boxes, folds checkbox results into the characters and maps
 * everything through ResultsMapper. Failures other than cancellation are rethrown as
 * TokenizationException carrying the correlation id.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Digitization.Tokenization;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.OCR;
using UiPath.TorvaVio.OCR.TableDetection;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.OCR
{
    internal sealed class OcrTokenizer : ITokenizer, IImageTokenizer
    {
        private readonly IOcrEngine _engine;

        private readonly IOcrTableDetector _tableDetector;

        public OcrTokenizer(IOcrEngine engine, IOcrTableDetector tableDetector)
        {
            Check.NotNull(engine, nameof(engine));

            _engine = engine;

            _tableDetector = tableDetector;
        }

        /// <summary>
        /// Entry point for a single image stream; it forwards to TokenizeAsync with this instance's
        /// engine and table detector and adds no page number.
        /// </summary>
        public Task<RawPage> TokenizeImage(string correlationId, Stream content, CancellationToken token)
        {
            var tokenizeImage = new
            {
                CorrelationId = correlationId,
                Content = content,
                Engine = _engine,
                TableDetector = _tableDetector,
                Token = token
            };

            return TokenizeAsync(tokenizeImage.CorrelationId, tokenizeImage.Content, tokenizeImage.Engine, tokenizeImage.TableDetector, tokenizeImage.Token);
        }

        public bool CanProcess(string contentType) => ContentTypeUtilities.IsValidImageType(contentType);

        /// <summary>
        /// The TIFF branch uses a lazy Select, so the OCR task for each page starts only when the
        /// sequence is enumerated, and enumerating it again starts the work again.
        /// </summary>
        public System.Collections.Generic.IEnumerable<PageTask<RawPage>> Tokenize(string correlationId, Content content, CancellationToken token)
        {
            if (content.ContentType == "image/tiff")
            {
                // Each page gets a correlation id suffixed with its zero-based index and the same
                // index as page number, e.g. id "abc" and the third page give "abc_2" and page 2.
                return TiffUtils.SplitTiffPages(content.GetStream()).Select((p, i) => new PageTask<RawPage>(TokenizeImageWithPageNumber($"{correlationId}_{i}", p, i, token), true));
            }
            
            return ImmutableArray.Create(new PageTask<RawPage>(TokenizeImage(correlationId, content.GetStream(), token), true));
        }

        /// <summary>
        /// Owns the split page stream and disposes it once OCR finishes. It rewinds the stream
        /// first so OCR reads the page from its start.
        /// </summary>
        private async Task<RawPage> TokenizeImageWithPageNumber(string correlationId, Stream imageStream, int pageIndex, CancellationToken token)
        {
            using (imageStream)
            {
                imageStream.Seek(0, SeekOrigin.Begin);
                return (await TokenizeImage(correlationId, imageStream, token).ConfigureAwait(false)).WithPageNumber(pageIndex);
            }
        }
        
        /// <summary>
        /// Cancellation is checked before any image work begins.
        /// </summary>
        private static async Task<RawPage> TokenizeAsync(string correlationId, Stream content, IOcrEngine engine, IOcrTableDetector tableDetector, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            try
            {
                using (var image = new OcrImage(content, correlationId, ProcessingSource.Unknown))
                {
                    var result = await engine.Execute(image, token).ConfigureAwait(false);
                    // Character boxes from the OCR result are the only tokens passed to table
                    // detection.
                    var words = result.Characters.Select(c => Box.CreateUnchecked(c.Top, c.Left, c.Width, c.Height)).ToImmutableArray();
                    var pdfPage = PageWithTokens.Create(content, words, ProcessingSource.Ocr, result.SkewAngle);
                    var tables = tableDetector.Detect(pdfPage, correlationId);
                    // Tables are detected from the characters as returned by the engine, before
                    // ApplyCheckboxes replaces them; words, confidence, size and skew are carried
                    // over unchanged.
                    result = new OcrResult(image.ApplyCheckboxes(result), result.Words, result.Confidence, result.Width, result.Height, result.SkewAngle);
                    return ResultsMapper.CreatePage(result, tables, correlationId);
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown as is so cancellation is not wrapped by the general handler below.
                throw;
            }
            catch (Exception e)
            {
                throw new TokenizationException(e, "Error applying OCR for {0}", correlationId);
            }
        }
    }
}
