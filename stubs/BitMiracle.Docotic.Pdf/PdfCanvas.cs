using System.IO;
using PdfSharp.Drawing;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>Drawing on a page (through PDFsharp); coordinates are measured from the top left corner.</summary>
    public sealed class PdfCanvas
    {
        private readonly PdfPage _page;

        internal PdfCanvas(PdfPage page)
        {
            _page = page;
        }

        /// <summary>Units per inch of the page's coordinates.</summary>
        public float Resolution => 72;

        /// <summary>Draws an added image with one page unit per pixel, its top left corner at the position.</summary>
        public void DrawImage(PdfImage image, PdfPoint position) => _page.Document.Edit(document =>
        {
            using (var graphics = XGraphics.FromPdfPage(document.Pages[_page.Index], XGraphicsPdfPageOptions.Append))
            using (var picture = XImage.FromStream(new MemoryStream(image.AddedData)))
            {
                graphics.DrawImage(picture, position.X, position.Y, image.Width, image.Height);
            }
        });
    }
}
