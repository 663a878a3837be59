/*
 * Places a raster image as the entire content of a PDF page. The image is added to the document,
 * optionally resized by scale, the page is set to the image's pixel dimensions, and the image is
 * drawn at the origin. The Image overload first encodes the image to JPEG in memory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    internal static class PdfImageUtils
    {
        public static void DrawImageInPdf(PdfDocument pdf, PdfPage page, Image image, float scale)
        {
            using(var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Jpeg);
                stream.Position = 0;
                DrawImageInPdf(pdf, page, stream, scale);
            }
        }

        public static void DrawImageInPdf(PdfDocument pdf, PdfPage page, Stream imageStream, float scale)
        {
            var pdfImage = pdf.AddImage(imageStream);

            // A scale of 1 leaves the image unchanged. A scale of 0.5 on a 2000 x 1000 image
            // resizes it to 1000 x 500 with JPEG quality 80.
            if (Math.Abs(scale - 1.0f) > float.Epsilon)
            {
                var width = (int)(pdfImage.Width * scale);
                var height = (int)(pdfImage.Height * scale);
                pdfImage.ResizeTo(width, height, PdfImageCompression.Jpeg, 80);
            }

            // Each pixel becomes one point, so the page fits the image exactly.
            page.Width = pdfImage.Width;
            page.Height = pdfImage.Height;
            page.Canvas.DrawImage(pdfImage, PdfPoint.Empty);
        }
    }
}
