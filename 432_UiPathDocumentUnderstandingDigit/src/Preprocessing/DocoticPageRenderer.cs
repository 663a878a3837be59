/*
 * Turns one input stream, either a PDF or a bitmap image, into a rendered image stream plus the
 * metadata needed to read it: original size, scale, resource type, image format, page number and
 * correlation id. Both public entry points rewind the input and take an output stream from the
 * configured stream manager. They then try a fixed chain, stopping at the first success: PDF with
 * a header check, then decoding as a bitmap, then PDF without a header check. The successful
 * attempt stores its results in instance fields, which PackResults reads, so packing must follow
 * rendering on the same instance. Errors from failed attempts go into the exception message when
 * every attempt fails.
 */
using System;
using System.IO;
using System.Buffers;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

using BitMiracle.Docotic.Pdf;

using UiPath.DocumentUnderstanding.Digitizer.Exceptions;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Preprocessing
{
    /// <summary>
    ///     Converter object that uses Docotic PDF library to convert a PDF or an input stream to an image
    /// </summary>
    internal sealed class DocoticPageRenderer : IPageRenderer
    {
        private readonly Stream _data;
        private readonly string _correlationId;
        private readonly WrappedStreamConfiguration _streamConfiguration;
        private readonly int _pageNumber;
        /// <summary>
        /// Collects error text from failed attempts; nothing clears it, so on one instance it keeps
        /// text from earlier calls as well.
        /// </summary>
        private readonly StringBuilder _renderImageDetails = new StringBuilder();
        /// <summary>
        /// The bitmap path uses the single converter whose CanHandleContent accepts the bitmap. If
        /// more than one matches, SingleOrDefault throws, and that is recorded as a failed bitmap
        /// attempt.
        /// </summary>
        private readonly IEnumerable<IImageConverter> _processors = new List<IImageConverter>{new NoConversionImageConverter(), new JpgImageConverter()};

        /// <summary>
        /// These fields are written by whichever extraction attempt succeeds and hold the values of
        /// the most recent success.
        /// </summary>
        private ResourceType _type;
        private Size _originalImageSize;
        private double _scale;
        private ImageFormat _imageFormat;

        internal DocoticPageRenderer(Stream input, string correlationId, WrappedStreamConfiguration streamConfiguration, int pageNumber)
        {
            _correlationId = correlationId;
            _streamConfiguration = streamConfiguration;
            _pageNumber = pageNumber;
            _data = input;
            // The input is rewound here, and again by each entry point, because the extraction
            // attempts move its position.
            _data.Seek(0, SeekOrigin.Begin);
        }

        /// <inheritdoc />
        /// <summary>
        /// Method that lets you convert an input stream to a low resolution bitmap for supported input stream types
        /// </summary>
        /// <returns>A <see cref="T:UiPath.DocumentUnderstanding.Digitizer.Preprocessing.PageRendererResults" /> object that contains the results of the conversion</returns>
        /// <exception cref="T:System.InvalidOperationException">Thrown when the input stream is not a valid PDF, Tiff or image file</exception>
        public PageRendererResults PreProcessLowResolutionBitmap()
        {
            _data.Seek(0, SeekOrigin.Begin);
            var stream = RenderLowRes(_data);
            return PackResults(stream);
        }

        /// <inheritdoc />
        /// <summary>
        /// Method that lets you convert an input stream to a high resolution bitmap for supported input stream types
        /// </summary>
        /// <returns>A <see cref="T:UiPath.DocumentUnderstanding.Digitizer.Preprocessing.PageRendererResults" /> object that contains the results of the conversion</returns>
        public PageRendererResults PreProcessHighResolutionBitmap()
        {
            _data.Seek(0, SeekOrigin.Begin);
            var stream = RenderHighRes(_data);
            return PackResults(stream);
        }

        /// <summary>
        /// Rewinds the rendered stream so the consumer reads from its start, and takes a snapshot
        /// of the fields set by the last successful attempt.
        /// </summary>
        private PageRendererResults PackResults(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            return new PageRendererResults(stream, _originalImageSize, _scale, _correlationId, _type, _imageFormat, _pageNumber);
        }

        /// <summary>
        /// Tries the three readers in order. The header check means non-PDF images are not first
        /// handed to the PDF parser, and the final header-less PDF attempt handles input whose
        /// first five bytes are not "%PDF-" and which did not decode as a bitmap. If all three
        /// fail, the collected details are thrown inside an InvalidOperationException.
        /// </summary>
        private void ExtractImageFromUnknownStream(Stream inputData, 
            Func<Stream, int, Stream, PdfConfigurationOptions, PdfHelper.PdfDrawResult> pdfRenderer, 
            Stream output)
        {
            if (TryExtractImageFromPdf(inputData, pdfRenderer, output))
            {
                return;
            }

            if (TryExtractImageFromBitmap(inputData, output))
            {
                return;
            }

            if (TryExtractImageFromPdfWithoutHeaderCheck(inputData, pdfRenderer, output))
            {
                return;
            }

            throw new InvalidOperationException($"Unable to read input stream\r\n{this._renderImageDetails?.ToString()}");
        }

        bool TryExtractImageFromPdf(Stream inputData, 
            Func<Stream, int, Stream, PdfConfigurationOptions, PdfHelper.PdfDrawResult> pdfRenderer, 
            Stream output)
        {
            return TryRenderAsPdfPage(inputData, pdfRenderer, output);
        }

        bool TryExtractImageFromPdfWithoutHeaderCheck(Stream inputData,
            Func<Stream, int, Stream, PdfConfigurationOptions, PdfHelper.PdfDrawResult> pdfRenderer, 
            Stream output)
        {
            return TryRenderAsPdfPage(inputData, pdfRenderer, output, checkHeader: false);
        }

        /// <summary>
        /// Always renders the first page with the configured PDF options. On success it records the
        /// page size and scale reported by the renderer, the JPEG format and the Pdf resource type.
        /// Any exception, including one from the header read, is logged along with the checkHeader
        /// flag and returned as false.
        /// </summary>
        bool TryRenderAsPdfPage(Stream inputData,
            Func<Stream, int, Stream, PdfConfigurationOptions, PdfHelper.PdfDrawResult> renderer, Stream output, 
            bool checkHeader = true)
        {
            try
            {
                if (checkHeader && !IsValidPdfHeader(inputData))
                {
                    return false;
                }
                // The header check consumes bytes, so the input is rewound before the renderer
                // reads it.
                inputData.Seek(0, SeekOrigin.Begin);
                var drawResults = renderer.Invoke(inputData, 0, output, this._streamConfiguration.AsPdfOptions());
                this._originalImageSize = drawResults.PageSize;
                this._scale = drawResults.Scale;
                this._imageFormat = ImageFormat.Jpeg;
                this._type = ResourceType.Pdf;
                return true;
            }
            catch (Exception e)
            {
                _renderImageDetails.AppendFormat("Error rendering stream with pdf page as image checkHeader = {0}\r\n", checkHeader.ToString());
                _renderImageDetails.AppendLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Validate that stream type is PDF by searching for the PDF header "%PDF-"
        /// 
        /// More information on PDf files can be found here
        /// http://fileformats.archiveteam.org/wiki/PDF#EOF_markers_.25.2523.2525.2528cpio.2529
        /// https://resources.infosecinstitute.com/pdf-file-format-basic-structure/
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Returns true if stream has the PDF header</returns>
        private static bool IsValidPdfHeader(Stream input)
        {
            // Reads five bytes from the stream's current position, so callers must position the
            // stream at its start first. The bytes are compared as UTF-8 text with "%PDF-".
            var pdfHeader = "%PDF-";
            // The pool may hand back a larger array; only the first five bytes are read and
            // compared.
            var headerBytes = ArrayPool<byte>.Shared.Rent(pdfHeader.Length);
            try
            {
                input.Read(headerBytes, 0, pdfHeader.Length);
                return pdfHeader == Encoding.UTF8.GetString(headerBytes, 0, pdfHeader.Length);
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(headerBytes);
            }
        }

        /// <summary>
        /// Decodes, corrects and rescales the bitmap, then lets the chosen converter write it to
        /// output and report the format. The converted bitmap is disposed here only when the
        /// converter reports that it created a new one. InvalidImageSizeException is rethrown so a
        /// size violation stops the whole chain instead of falling through to the header-less PDF
        /// attempt.
        /// </summary>
        private bool TryExtractImageFromBitmap(Stream inputData, Stream output)
        {
            try
            {
                inputData.Seek(0, SeekOrigin.Begin);
                (Bitmap converted, string contentType, IImageConverter processor) = CorrectOrientationFillBackgroundAndRescale(inputData);
                (bool newBitmapCreated, ImageFormat imageFormat) = processor.ConvertAndSaveOutput(converted, contentType, output);
                this._imageFormat = imageFormat;

                if (newBitmapCreated)
                {
                    converted.Dispose();
                }
                this._type = ResourceType.Image;
                return true;
            }
            catch (InvalidImageSizeException)
            {
                throw;
            }catch (Exception e)
            {
                _renderImageDetails.Append("Error rendering stream as image");
                _renderImageDetails.AppendLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Validates the image size, which may throw, then reads the content type and picks the
        /// converter before orientation is corrected. After correction it records the size and
        /// takes the target size and scale. Finally it converts the image to 24-bit RGB at that
        /// size, filling transparent areas. The input bitmap is disposed by the using block, and
        /// the returned bitmap belongs to the caller.
        /// </summary>
        private (Bitmap bitmap, string contentType, IImageConverter processor) CorrectOrientationFillBackgroundAndRescale(
            Stream inputData)
        {
            using (var inputBitmap = new Bitmap(inputData))
            {
                ImageUtils.ValidateImageSize(inputBitmap);

                var contentType = ContentTypeUtilities.ExtractContentTypeFromImageObject(inputBitmap);
                var converter = this._processors.SingleOrDefault(p => p.CanHandleContent(inputBitmap));
                // --- correct orientation and rescale image
                ImageUtils.CorrectOrientationAndFlip(inputBitmap);
                _originalImageSize = inputBitmap.Size;
                var (size, adjustedScale) = ImageUtils.GetAdjustedSizeForImage(inputBitmap);
                _scale = adjustedScale;

                // fill the transparencies with a background color while converting to RGB
                var correctedBitmap = ImageUtils.ConvertWithFillBackGround(inputBitmap, PixelFormat.Format24bppRgb, size);
                return (correctedBitmap, contentType, converter);
            }
        }

        /// <summary>
        /// High and low resolution differ only in the PDF draw delegate; the bitmap path behaves
        /// the same in both.
        /// </summary>
        private Stream RenderHighRes(Stream input)
        {
            var stream = this._streamConfiguration.AsStreamManager().GetStream(0);

            ExtractImageFromUnknownStream(input, PdfHelper.DrawPageHighRes, stream);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        private Stream RenderLowRes(Stream input)
        {
            // The output stream comes from the configured stream manager with capacity 0 and is
            // rewound once rendering has filled it.
            var stream = this._streamConfiguration.AsStreamManager().GetStream(0);
            ExtractImageFromUnknownStream(input, PdfHelper.DrawPageLowRes, stream);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

    }
}
