/*
 * Adds an image to a PDF, sets a page to exactly the image's size and draws the image at the
 * origin. When scale differs from 1, the image is first resized with JPEG compression at quality
 * 80. For example, a 2000x1000 image at scale 0.5 becomes 1000x500, and the page is sized
 * 1000x500.
 */
using System.Drawing;
using BitMiracle.Docotic.Pdf;

namespace UiPath.TorvaVio.PDF.Optimization
{
    internal static class PdfImageUtils
    {
        public static void DrawImageInPdf(PdfDocument pdf, PdfPage page, Image image, float scale)
        {
            var pdfImage = pdf.AddImage(image);

            if (System.Math.Abs(scale - 1.0f) > float.Epsilon)
            {
                var newWidth = (int)(pdfImage.Width * scale);
                var newHeight = (int)(pdfImage.Height * scale);
                pdfImage.ResizeTo(newWidth, newHeight, PdfImageCompression.Jpeg, 80);
            }

            page.Width = pdfImage.Width;
            page.Height = pdfImage.Height;
            page.Canvas.DrawImage(pdfImage, PdfPoint.Empty);
        }
    }
}
