/*
 * Renders one PDF page into a JPEG-encoded bitmap at a chosen DPI. DrawPage gets draw options from
 * ConstructHighResOptions, which uses GetAdjustedPageSize to find the page size in points and turn
 * it into inches. It then scales that size to the target DPI and zooms down when the pixel size
 * would pass 3000 by 4000. The page is saved into a memory stream, and the stream's bytes are
 * converted into a Bitmap.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using BitMiracle.Docotic.Pdf;

namespace UiPath.PDF.Extensions
{
    internal static class PdfExtensions
    {
        public static Image DrawPage(this PdfPage page, ImageDpi targetDpi)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                PdfDrawOptions drawOptions = page.ConstructHighResOptions(targetDpi);
                page.Save(memStream, drawOptions);
                return (Bitmap) TypeDescriptor.GetConverter(typeof(Bitmap)).ConvertFrom(memStream.ToArray());
            }
        }

        private static PdfDrawOptions ConstructHighResOptions(this PdfPage page, ImageDpi imageDpi)
        {
            Size adjustedPageSize = page.GetAdjustedPageSize();
            // The divisor never drops below 72 points per inch. For example, a 612 by 792 page at
            // 72 becomes 8.5 by 11 inches, so High (300) gives 2550 by 3300 pixels with no zoom.
            float inches = Math.Max(72f, page.Canvas.Resolution);
            float width = adjustedPageSize.Width / inches;
            float height = adjustedPageSize.Height / inches;
            int targetDpi = (int) imageDpi;
            float imageWidth = width * targetDpi;
            float imageHeight = height * targetDpi;

            PdfDrawOptions drawOptions;
            // For a 17 by 22 inch page at 300 DPI (5100 by 6600), the ratios are about 0.588 and
            // 0.606. The smaller one wins, so the zoom is about 58.8 percent and both limits hold.
            if (imageWidth > 3000f || imageHeight > 4000f)
            {
                float maximumWidthPercentage = 3000f / imageWidth;
                float maximumHeightPercentage = 4000f / imageHeight;
                drawOptions = PdfDrawOptions.CreateZoom(Math.Min(maximumWidthPercentage, maximumHeightPercentage) * 100f);
            }
            else
            {
                drawOptions = PdfDrawOptions.Create();
            }

            // Both resolutions are set on the zoomed and unzoomed options alike, so the zoom
            // factor is the only thing that differs between them.
            drawOptions.VerticalResolution = targetDpi;
            drawOptions.HorizontalResolution = targetDpi;
            drawOptions.BackgroundColor = new PdfRgbColor(Color.White);
            drawOptions.Format = PdfDrawFormat.Jpeg;
            return drawOptions;
        }

        private static Size GetAdjustedPageSize(this PdfPage page)
        {
            // Unity sometimes confuses crop box with media box and adjusting for this eliminates a bug where the result image was cropped.
            PdfRectangle rect = page.MediaBox.Width > page.CropBox.Width || Math.Abs(page.MediaBox.Width - page.CropBox.Width) < 1
                ? page.CropBox.ToRectangle(page.Height)
                : page.MediaBox.ToRectangle(page.Height);

            if (page.Rotation == PdfRotation.Rotate90 || page.Rotation == PdfRotation.Rotate270)
            {
                // Need to swap the width and the height because we'll rotate the page before saving
                return new Size((int) rect.Height, (int) rect.Width);
            }

            // Casting to int truncates fractional points before the size is used in the DPI
            // arithmetic.
            return new Size((int) rect.Width, (int) rect.Height);
        }
    }
}
