using System;
using System.Drawing;
using System.IO;
using BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    /// <summary>
    /// Page drawing, page counts and one-page documents over the PDF library.
    /// </summary>
    internal static class PdfHelper
    {
        /// <summary>
        /// The size of the page drawn (rotation applied, in page units) and the pixels per page unit of the image.
        /// </summary>
        internal sealed class PdfDrawResult
        {
            public PdfDrawResult(Size pageSize, double scale)
            {
                PageSize = pageSize;
                Scale = scale;
            }

            public Size PageSize { get; }

            public double Scale { get; }
        }

        /// <summary>
        /// Draws the zero-based page as a JPEG at the page's own resolution.
        /// </summary>
        public static PdfDrawResult DrawPageLowRes(Stream document, int page, Stream output, PdfConfigurationOptions options)
        {
            return DrawPage(document, page, output, options, (pdfPage, pageSize) => GetResolution(pdfPage));
        }

        /// <summary>
        /// Draws the zero-based page as a JPEG at the highest resolution (at most 300 dpi) that keeps the
        /// image within 3000 by 4000 pixels.
        /// </summary>
        public static PdfDrawResult DrawPageHighRes(Stream document, int page, Stream output, PdfConfigurationOptions options)
        {
            return DrawPage(document, page, output, options, (pdfPage, pageSize) =>
            {
                var defaultResolution = GetResolution(pdfPage);
                var scaleHeight = 4000 * defaultResolution / pageSize.Height;
                var scaleWidth = 3000 * defaultResolution / pageSize.Width;
                return Math.Min(Math.Min(scaleHeight, scaleWidth), 300.0);
            });
        }

        private static double GetResolution(PdfPage page) => Math.Max(72, page.Canvas.Resolution);

        private static PdfDrawResult DrawPage(Stream document, int page, Stream output, PdfConfigurationOptions options,
            Func<PdfPage, Size, double> resolution)
        {
            using (var pdfDocument = new PdfDocument(document, options))
            {
                var pdfPage = pdfDocument.GetPage(page);
                var pageSize = GetAdjustedPageSize(pdfPage);
                var dpi = resolution(pdfPage, pageSize);
                var drawOptions = PdfDrawOptions.Create();
                drawOptions.HorizontalResolution = dpi;
                drawOptions.VerticalResolution = dpi;
                drawOptions.BackgroundColor = new PdfRgbColor(Color.White);
                drawOptions.Format = PdfDrawFormat.Jpeg;
                pdfPage.Save(output, drawOptions);
                return new PdfDrawResult(pageSize, dpi / GetResolution(pdfPage));
            }
        }

        /// <summary>
        /// The crop box's size, unless the media box is narrower by more than a point; width and height
        /// swap for pages turned a quarter.
        /// </summary>
        public static Size GetAdjustedPageSize(PdfPage page)
        {
            var box = page.MediaBox.Width > page.CropBox.Width || Math.Abs(page.MediaBox.Width - page.CropBox.Width) < 1
                ? page.CropBox.ToRectangle(page.Height)
                : page.MediaBox.ToRectangle(page.Height);

            if (page.Rotation == PdfRotation.R90 || page.Rotation == PdfRotation.R270)
            {
                return new Size((int)box.Height, (int)box.Width);
            }

            return new Size((int)box.Width, (int)box.Height);
        }

        public static int GetPageCount(Stream input, PdfConfigurationOptions options)
        {
            using (var document = new PdfDocument(input, options))
            {
                return document.PageCount;
            }
        }

        /// <summary>
        /// A one-page document holding the zero-based page of the document read from the stream.
        /// </summary>
        public static Stream GeneratePdfDocumentFromStream(Stream input, int pageNumber, PdfConfigurationOptions options)
        {
            using (var document = new PdfDocument(input, options))
            {
                return GeneratePdfDocumentFromPage(document, pageNumber, options);
            }
        }

        /// <summary>
        /// A one-page document holding the zero-based page, written into a stream from the options' provider
        /// and left at its start; the caller owns the stream.
        /// </summary>
        public static Stream GeneratePdfDocumentFromPage(PdfDocument document, int pageNumber, PdfConfigurationOptions options)
        {
            if (pageNumber < 0 || pageNumber >= document.PageCount)
            {
                throw new ArgumentOutOfRangeException(nameof(pageNumber), pageNumber, "The document has no such page");
            }

            var output = options.StreamProvider.GetStream(0);
            using (var page = document.CopyPages(new[] { pageNumber }))
            {
                page.Save(output);
            }

            output.Seek(0, SeekOrigin.Begin);
            return output;
        }
    }
}
