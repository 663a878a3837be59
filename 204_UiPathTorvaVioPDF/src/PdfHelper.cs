/*
 * Static PDF helpers. They convert library rectangles into token boxes in the page's displayed
 * orientation, render single pages to TIFF at low or capped high resolution, and compute a
 * rotation-aware page size. They also copy a page range into a new document. Rendering and
 * extraction open the input with the shared PdfStreamProvider configuration and dispose the opened
 * document before returning. GetAdjustedPageSize is also used by the optimizer when it rasterizes
 * pages.
 */
using System;
using System.Drawing;
using System.IO;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;
using Box = UiPath.DocumentProcessing.Contracts.Box;

namespace UiPath.TorvaVio.PDF
{
    internal static class PdfHelper
    {
        /// <summary>
        /// Moves the rectangle so the crop box's top-left is the origin, then remaps it for the
        /// page rotation. For 90 degrees, the new top is the old left, the new left is page height
        /// minus the old bottom, and width and height swap. For example, on a page 800 high, a box
        /// at top 100, left 50, width 200, height 20 (bottom 120) becomes top 50, left 680, width
        /// 20, height 200.
        /// </summary>
        public static Box ToBox(this PdfRectangle rectangle, PdfPage page, PdfRectangle cropBox)
        {
            Box rectangleBox = rectangle.ToBox(cropBox.Top, cropBox.Left);

            switch (page.Rotation)
            {
                case PdfRotation.NoRotation:
                    return rectangleBox;
                case PdfRotation.Deg90:
                    return Box.CreateUnchecked(rectangleBox.Left, Math.Max(0, page.Height - rectangleBox.Bottom), rectangleBox.Height, rectangleBox.Width);
                case PdfRotation.Deg180:
                    return Box.CreateUnchecked(Math.Max(0, page.Height - rectangleBox.Bottom), Math.Max(0, page.Width - rectangleBox.Right), rectangleBox.Width, rectangleBox.Height);
                case PdfRotation.Deg270:
                    return Box.CreateUnchecked(Math.Max(0, page.Width - rectangleBox.Right), rectangleBox.Top, rectangleBox.Height, rectangleBox.Width);
                default:
                    // Any rotation value other than the four handled cases throws here.
                    throw new InvalidOperationException("Unexpected page rotation " + page.Rotation);
            }
        }

        /// <summary>
        /// Top and left that fall before the offset are clamped to 0, and negative widths and
        /// heights are made positive. A zero width or height becomes 0.1, so degenerate rectangles
        /// still yield a non-empty box.
        /// </summary>
        private static Box ToBox(this PdfRectangle rectangle,
            double offsetTop = 0,
            double offsetLeft = 0)
        {
            var rectangleTop = rectangle.Top - offsetTop > 0 ? rectangle.Top - offsetTop : 0;
            var rectangleLeft = rectangle.Left - offsetLeft > 0 ? rectangle.Left - offsetLeft : 0;
            var width = Math.Abs(rectangle.Width);
            var height = Math.Abs(rectangle.Height);
            if (Math.Abs(height) < double.Epsilon)
            {
                height = 0.1;
            }

            if (Math.Abs(width) < double.Epsilon)
            {
                width = 0.1;
            }

            return Box.CreateUnchecked(rectangleTop, rectangleLeft, width, height);
        }

        public static Size DrawPageLowRes(Stream document, int page, Stream output)
        {
            return DrawPage(document, page, output, GetLowResPdfDrawOptions);
        }

        public static Size DrawPageHighRes(Stream document, int page, Stream output)
        {
            return DrawPage(document, page, output, GetHighResPdfDrawOptions);
        }

        /// <summary>
        /// The license is checked before the document is opened. The returned value is the adjusted
        /// page size, not the pixel size of the rendered image.
        /// </summary>
        private static Size DrawPage(Stream document, int page, Stream output, Func<PdfPage, Size, PdfDrawOptions> pdfDrawOptions)
        {
            Check.Condition(PdfLicenseManager.HasValidLicense(), "PDF Library should have a valid license");
            using (var pdfDocument = new PdfDocument(document, PdfStreamProvider.Configuration))
            {
                var pdfPage = pdfDocument.GetPage(page);
                var pageSize = GetAdjustedPageSize(pdfPage);
                var drawOptions = pdfDrawOptions(pdfPage, pageSize);
                pdfPage.Save(output, drawOptions);
                return pageSize;
            }
        }

        /// <summary>
        /// Uses the library's default resolution, so the page and size arguments are not used.
        /// </summary>
        private static PdfDrawOptions GetLowResPdfDrawOptions(PdfPage pdfPage, Size pageSize)
        {
            var pdfDrawOptions = PdfDrawOptions.Create();
            pdfDrawOptions.BackgroundColor = new PdfRgbColor(Color.White);
            pdfDrawOptions.Compression = ImageCompressionOptions.CreateTiff();
            return pdfDrawOptions;
        }

        /// <summary>
        /// Chooses a resolution at which the page fits within 3000x4000 pixels, capped at 300, with
        /// a base of at least 72. For example, a 612x792 page gives min(3000*72/612, 4000*72/792),
        /// about 352.9, which is capped to 300. A 2448x3168 page gives about 88.2, which renders
        /// roughly 3000 pixels wide.
        /// </summary>
        private static PdfDrawOptions GetHighResPdfDrawOptions(PdfPage pdfPage, Size pageSize)
        {
            var defaultResolution = Math.Max(72/*default value*/, pdfPage.Canvas.Resolution);
            var scaleHeight = (4000 * defaultResolution) / (double)pageSize.Height; // A3 format height 3400 +
            var scaleWidth = (3000 * defaultResolution) / (double)pageSize.Width;  // A4 format width 2400 +.
            var resolution = Math.Min(scaleHeight, scaleWidth);
            resolution = Math.Min(resolution, 300.0);
            var pdfDrawOptions = PdfDrawOptions.Create();
            pdfDrawOptions.VerticalResolution = resolution;
            pdfDrawOptions.HorizontalResolution = resolution;
            pdfDrawOptions.BackgroundColor = new PdfRgbColor(Color.White);
            pdfDrawOptions.Compression = ImageCompressionOptions.CreateTiff();
            return pdfDrawOptions;
        }

        public static Size GetAdjustedPageSize(PdfPage page)
        {
            PdfRectangle rectangle;
            // The crop box is used unless the media box is narrower than the crop box by 1 point
            // or more.
            if (page.MediaBox.Width > page.CropBox.Width || Math.Abs(page.MediaBox.Width - page.CropBox.Width) < 1 /* Equal up to 1 point*/)
            {
                rectangle = page.CropBox.ToRectangle(page.Height);
            }
            else
            {
                rectangle = page.MediaBox.ToRectangle(page.Height);
            }

            // For pages rotated 90 or 270 degrees, width and height are swapped so the size
            // matches the displayed page. The values are truncated to integers.
            if (page.Rotation == PdfRotation.Deg90 || page.Rotation == PdfRotation.Deg270)
            {
                return new Size((int)rectangle.Height, (int)rectangle.Width);
            }

            return new Size((int)rectangle.Width, (int)rectangle.Height);
        }

        public static void ExtractPages(Stream input, Stream output, int startPage, int pageCount)
        {
            Check.Positive(startPage, nameof(startPage));
            Check.AbsolutePositive(pageCount, nameof(pageCount));

            using (var document = new PdfDocument(input, PdfStreamProvider.Configuration))
            {
                // The range must end within the document. For example, with 10 pages, start 8 and
                // count 2 passes, while count 3 fails.
                Check.Condition(startPage + pageCount <= document.PageCount, "Invalid page range");
                using (var subSet = document.ExtractPages(startPage, pageCount))
                {
                    subSet.Save(output);
                }
            }
        }
    }
}
