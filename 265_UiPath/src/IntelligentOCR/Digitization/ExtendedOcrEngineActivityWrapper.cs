/*
 * Adapts an OCR delegate, which takes an image and a cancellation token, into an IOcrEngine.
 * Execute runs the delegate on the high-resolution image and decides once for the whole result
 * whether per-character context is worth keeping. It then passes characters and words through the
 * converters, scales each by the ratio between the high-resolution and original image sizes, and
 * reports them against the original dimensions. Integer confidences are clamped and mapped from
 * 0–100 to 0–1 by NormalizeConfidence, both per character and for the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.IntelligentOCR.Helpers;
using UiPath.OCR.Contracts;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.OCR;
using static System.Math;

namespace UiPath.IntelligentOCR.Digitization
{
    // wrap ExtendedOcrEngineActivity in an IOcrEngine
    internal class ExtendedOcrEngineActivityWrapper : IOcrEngine
    {
        private readonly Func<Image, CancellationToken, Task<OcrActivityResult>> _ocrTask;

        public ExtendedOcrEngineActivityWrapper(Func<Image, CancellationToken, Task<OcrActivityResult>> ocrTask)
        {
            _ocrTask = ocrTask;
        }

        public async Task<OcrResult> Execute(OcrImage ocrImage, CancellationToken token)
        {
            var image = ocrImage.HighRes;
            var imageSize = ocrImage.OriginalImageSize;
            // ConfigureAwait(false) lets the rest of Execute continue on any thread instead of the
            // captured synchronization context.
            var ocrResult = await _ocrTask(image, token).ConfigureAwait(false);
            // Context counts as present when at least one character with a positive-size box has a
            // positive confidence, a positive font size, a non-blank font family or a non-zero
            // rotation; if every character reports defaults, all characters get OcrContext.None.
            var hasContext = ocrResult.Characters.Where(c => c.Box.Width > 0 && c.Box.Height > 0)
                                      .Any(c => c.Confidence > 0 || c.FontSize > 0 || !string.IsNullOrWhiteSpace(c.FontFamily) || c.Rotation != 0);

            // Rescale to the original image size
            var horizFactor = (float) image.Width / imageSize.Width;
            // Example: a 2000x3000 high-resolution image of a 1000x1500 original gives a factor of
            // 2 on both axes.
            var verticalFactor = (float) image.Height / imageSize.Height;
            // ToImmutableArray forces the lazy iterators to run here, so all filtering and
            // conversion finish before the result is returned.
            var chars = GetCharacters(ocrResult, hasContext).Select(c => c.Scale(horizFactor, verticalFactor)).ToImmutableArray();
            var words = GetWords(ocrResult).Select(c => c.Scale(horizFactor, verticalFactor)).ToImmutableArray();
            return new OcrResult(chars, words, NormalizeConfidence(ocrResult.Confidence), imageSize.Width, imageSize.Height, ocrResult.SkewAngle);
        }

        private static IEnumerable<OcrCharacter> GetCharacters(OcrActivityResult ocrResult, bool hasContext)
        {
            // Characters whose width or height is zero or negative are dropped, using the same
            // filter as the hasContext check.
            foreach (var chr in ocrResult.Characters.Where(c => c.Box.Width > 0 && c.Box.Height > 0))
            {
                var confidence = NormalizeConfidence(chr.Confidence);

                // if the ocr result doesn't have context we won't keep it
                var fontStyle = chr.Style;
                // The normalized confidence only reaches the output through the context, so it is
                // lost when hasContext is false.
                var context = hasContext ? new OcrContext(confidence, chr.FontSize, fontStyle, ToDocumentProcessingRotation(chr.Rotation)) : OcrContext.None;

                yield return new OcrCharacter(chr.Character, chr.Box.Top, chr.Box.Left, chr.Box.Width, chr.Box.Height, chr.WordIndex, context);
            }
        }

        private static IEnumerable<OcrWord> GetWords(OcrActivityResult ocrResult)
        {
            // A null word list yields an empty sequence instead of throwing, so the result still
            // carries its characters.
            if (ocrResult.Words == null)
            {
                yield break;
            }
            foreach (var chr in ocrResult.Words)
            {
                Polygon polygon = null;
                if (chr.PolygonPoints != null)
                {
                    try
                    {
                        // Only ArgumentException is caught here; any other exception from the
                        // constructor propagates out of the iterator and fails Execute.
                        polygon = new Polygon(chr.PolygonPoints);
                    }
                    catch (ArgumentException)
                    {
                        var rect = chr.Rectangle.ToString();
                        var points = string.Join(", ", chr.PolygonPoints.Select(p => $"({p.X}, {p.Y})"));
                        System.Diagnostics.Trace.TraceError($"Invalid polygon data from the OCR: Text = '{chr.Text}', Rectangle = [{rect}], Polygon = [{points}]. The word was kept but the polygon was discarded");
                    }
                }
                // The polygon is null when the OCR supplied no points or when its points were
                // rejected above.
                var word = new OcrWord(chr.Text, OcrResultsHelper.CreateBox(chr.Rectangle), polygon);
                yield return word;
            }
        }

        /// <summary>
        /// Clamps to 0–100 and then scales: 87 gives 0.87, -5 gives 0, and 150 gives 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static float NormalizeConfidence(int confidence)
        {
            if (confidence < 0)
            {
                return 0;
            }
            if (confidence > 100)
            {
                return 1;
            }
            return confidence * 0.01f;
        }

        private static Rotation ToDocumentProcessingRotation(OCRRotation chrRotation)
        {
            switch (chrRotation)
            {
                case OCRRotation.Rotate0:
                    return Rotation.Rotate0;
                case OCRRotation.Rotate90:
                    return Rotation.Rotate90;
                case OCRRotation.Rotate180:
                    return Rotation.Rotate180;
                case OCRRotation.Rotate270:
                    return Rotation.Rotate270;
                case OCRRotation.Unknown:
                    return Rotation.Unknown;
                // Any value not listed falls back to Rotate0, not to Unknown.
                default:
                    return Rotation.Rotate0;
            }
        }
    }
}
