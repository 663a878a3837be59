/*
 * Wraps one input document, either a PDF page or a raster image, and renders it on demand into two
 * TIFF-backed bitmaps, a low-resolution Original and a HighRes copy. The constructor copies the
 * input into a private stream, and each lazy getter renders from that copy into its own memory
 * stream, then builds the bitmap from that stream. Rendering tries a header-checked PDF render,
 * then bitmap decoding, then an unchecked PDF render, and collects each failure into a status text
 * used in the final exception. The skew angle is either supplied or detected lazily from HighRes,
 * and Dispose frees only the bitmaps that were actually created.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Text;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.OCR
{
    internal sealed class OcrImage : IDisposable
    {
        /// <summary>
        /// Gathers the error from every failed render attempt so the final exception can report all
        /// of them.
        /// </summary>
        private readonly StringBuilder _extractImageStatus = new StringBuilder();
        private readonly MemoryStream _data;
        private readonly Lazy<System.Drawing.Bitmap> _highRes;
        /// <summary>
        /// The memory streams stay open as fields until Dispose because a GDI+ bitmap built from a
        /// stream needs that stream for its whole lifetime.
        /// </summary>
        private readonly MemoryStream _highResData = new MemoryStream();
        private readonly Lazy<System.Drawing.Bitmap> _original;
        private readonly MemoryStream _originalData = new MemoryStream();
        private readonly Lazy<float> _skewAngle;
        /// <summary>
        /// Set by whichever render attempt succeeds, so it holds the size reported by the most
        /// recent successful render of either resolution.
        /// </summary>
        private System.Drawing.Size? _originalImageSize;

        public string CorrelationId { get; }
        public System.Drawing.Bitmap Original => _original.Value;

        public System.Drawing.Size OriginalImageSize => GetOriginalImageSize();

        public System.Drawing.Bitmap HighRes => _highRes.Value;

        public float SkewAngle => _skewAngle.Value;

        private OcrImage(Stream input, string correlationId)
        {
            CorrelationId = correlationId;

            // Copying incoming document data
            _data = new MemoryStream((int)input.Length);
            // Copying lets the caller close its stream, and it also lets both renders read the
            // same data; input.Length requires a seekable stream whose length fits in an int.
            input.CopyTo(_data);
            // Rewinding is needed because CopyTo leaves the position at the end, and the first
            // render must read from byte 0.
            _data.Seek(0, SeekOrigin.Begin);

            // Each Lazy runs its render at most once, on the first read of Original or HighRes.
            _original = new Lazy<System.Drawing.Bitmap>(GetOriginalImage);
            _highRes = new Lazy<System.Drawing.Bitmap>(GetHighResImage);
        }

        public OcrImage(Stream input, string correlationId, UiPath.DocumentProcessing.Contracts.Dom.ProcessingSource processingSource = UiPath.DocumentProcessing.Contracts.Dom.ProcessingSource.Images) : this(input, correlationId)
        {
            // Detection is deferred until SkewAngle is first read, and at that point it forces the
            // high-res render.
            _skewAngle = new Lazy<float>(() => DetectSkewAngle(processingSource));
        }

        public OcrImage(Stream input, string correlationId, float skewAngle): this(input, correlationId)
        {
            _skewAngle = new Lazy<float>(() => skewAngle);
        }

        public void Dispose()
        {
            // Checking IsValueCreated avoids triggering a render only to dispose its result.
            if (_original.IsValueCreated) Original.Dispose();
            if (_highRes.IsValueCreated) HighRes.Dispose();
            _originalData?.Dispose();
            _highResData?.Dispose();
            _data?.Dispose();
        }

        private System.Drawing.Size GetOriginalImageSize()
        {
            if (_originalImageSize != null)
            {
                return _originalImageSize.Value;
            }

            // Reading Original forces the low-res render if it has not run yet, and that render
            // fills _originalImageSize as a side effect.
            var size = Original.Size;
            return _originalImageSize == size ? Original.Size : _originalImageSize.Value;
        }

        private System.Drawing.Bitmap GetOriginalImage()
        {
            RenderOriginalToTiff(_data);
            return new System.Drawing.Bitmap(_originalData);
        }

        private System.Drawing.Bitmap GetHighResImage()
        {
            RenderHighResToTiff(_data);
            return new System.Drawing.Bitmap(_highResData);
        }

        private float DetectSkewAngle(UiPath.DocumentProcessing.Contracts.Dom.ProcessingSource processingSource)
        {
            // If we already have the json with words, characters and their angle ( calculated by omr ), 
            // we don't need to calculate the angle
            if (processingSource == UiPath.DocumentProcessing.Contracts.Dom.ProcessingSource.BasicTextJson ||
                processingSource == UiPath.DocumentProcessing.Contracts.Dom.ProcessingSource.DocumentModelJson)
                return 0.0f;
            // Reading HighRes here triggers the high-res render if it has not happened yet.
            return SkewAngleDetector.Detect(HighRes);
        }

        public ImmutableArray<OcrCharacter> ApplyCheckboxes(OcrResult ocrResult)
        {
            // The detector reads HighRes and OriginalImageSize back from this image to scale its
            // checkboxes.
            var detector = new OcrCheckboxDetector(this, ocrResult);
            return detector.Detect();
        }
        
        private void RenderOriginalToTiff(Stream input)
        {
            ExtractImage(input, PdfHelper.DrawPageLowRes, _originalData);
            // Both streams are rewound: the input so that the other resolution's render can read
            // _data from the start, and the output so that the Bitmap constructor reads the TIFF
            // from its first byte.
            input.Seek(0, SeekOrigin.Begin);
            _originalData.Seek(0, SeekOrigin.Begin);
        }

        private void RenderHighResToTiff(Stream input)
        {
            ExtractImage(input, PdfHelper.DrawPageHighRes, _highResData);
            input.Seek(0, SeekOrigin.Begin);
            _highResData.Seek(0, SeekOrigin.Begin);
        }

        private void ExtractImage(Stream input, Func<Stream, int, Stream, System.Drawing.Size> pdfRenderer, Stream output)
        {
            // The header-checked PDF render runs first, so that raster decoding only handles
            // non-PDF input; the unchecked PDF retry is a last attempt for data whose first bytes
            // are not "%PDF-".
            if (TryRenderAsPdfPage(input, pdfRenderer, output, checkHeader: true))
            {
                return;
            }

            if (TryRenderAsBitmap(input, output))
            {
                return;
            }

            if (TryRenderAsPdfPage(input, pdfRenderer, output, checkHeader: false))
            {
                return;
            }

            // Reached only when all three attempts fail; the message lists each recorded error.
            throw new InvalidOperationException($"Unable to read input stream\r\n{_extractImageStatus}");
        }

        private bool TryRenderAsPdfPage(Stream inputData, Func<Stream, int, Stream, System.Drawing.Size> renderer, Stream output, bool checkHeader = true)
        {
            try
            {
                if (checkHeader)
                {
                    const string pdfHeader = "%PDF-";
                    var headerBytes = new byte[pdfHeader.Length];
                    // A stream shorter than five bytes fills fewer bytes, so the header cannot
                    // match and the attempt returns false.
                    inputData.Read(headerBytes, 0, pdfHeader.Length);
                    var header = Encoding.UTF8.GetString(headerBytes);
                    if (header != pdfHeader)
                    {
                        inputData.Seek(0, SeekOrigin.Begin);
                        return false;
                    }

                    // The position is rewound on both paths, so the renderer or the next attempt
                    // starts at byte 0.
                    inputData.Seek(0, SeekOrigin.Begin);
                }

                // Page index 0 means only the first page is rendered, and the renderer's returned
                // size becomes the recorded image size.
                _originalImageSize = renderer(inputData, 0, output);
                return true;
            }
            catch (Exception e)
            {
                // Failures are recorded rather than thrown, so ExtractImage can move on to the
                // next strategy.
                _extractImageStatus.AppendFormat("Error rendering stream with pdf page as image checkHeader = {0}\r\n", checkHeader.ToString());
                _extractImageStatus.AppendLine(e.ToString());
                return false;
            }
        }

        private bool TryRenderAsBitmap(Stream inputData, Stream output)
        {
            try
            {
                using (var bitmap = new System.Drawing.Bitmap(inputData))
                {
                    ImageProcessingUtils.CorrectOrientationAndFlip(bitmap);
                    // The bitmap is normalized to 24-bit RGB before it is saved as TIFF, so both
                    // renders produce the same pixel format.
                    using (var convertedBitmap = ConvertWithFillBackGround(bitmap, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        convertedBitmap.Save(output, System.Drawing.Imaging.ImageFormat.Tiff);
                        _originalImageSize = convertedBitmap.Size;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _extractImageStatus.AppendFormat($"Error rendering stream as image");
                _extractImageStatus.AppendLine(e.ToString());
                return false;
            }
        }

        private static System.Drawing.Bitmap ConvertWithFillBackGround(System.Drawing.Bitmap original, System.Drawing.Imaging.PixelFormat pixelFormat)
        {
            // When the format already matches, a clone is returned, which skips the white fill and
            // redraw.
            if (original.PixelFormat == pixelFormat)
            {
                return AForge.Imaging.Image.Clone(original);
            }

            var w = original.Width;
            var h = original.Height;
            var result = new System.Drawing.Bitmap(w, h, pixelFormat);
            try
            {
                using (var graph = System.Drawing.Graphics.FromImage(result))
                {
                    // White is painted first so that transparent pixels, for example in a 32bpp
                    // ARGB PNG, become white rather than black once the image is drawn on top.
                    graph.FillRectangle(System.Drawing.Brushes.White, 0, 0, w, h);
                    graph.DrawImage(original, 0, 0, w, h);
                }
            }
            catch (Exception)
            {
                // The new bitmap is disposed before the exception is rethrown, so its GDI+
                // resources are not leaked; "throw;" keeps the original stack trace.
                result.Dispose();
                throw;
            }
            return result;
        }
    }
}
