using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>
    /// Drawing on a page (through PDFsharp); coordinates are measured from the top left corner. The text state
    /// (font, size, rendering mode, position) and the transformations set here apply to what is drawn after them.
    /// </summary>
    public sealed class PdfCanvas
    {
        private readonly PdfPage _page;
        private readonly List<Action<XGraphics>> _transforms = new List<Action<XGraphics>>();

        internal PdfCanvas(PdfPage page)
        {
            _page = page;
        }

        /// <summary>Units per inch of the page's coordinates.</summary>
        public float Resolution => 72;

        /// <summary>The font of the text drawn next; Helvetica until set.</summary>
        public PdfFont Font { get; set; } = PdfFont.BuiltIn(PdfBuiltInFont.Helvetica);

        /// <summary>The font size of the text drawn next, in points.</summary>
        public double FontSize { get; set; } = 12;

        /// <summary>How text is painted; invisible text is written with a fully transparent fill, so it is found and selected but not seen.</summary>
        public PdfTextRenderingMode TextRenderingMode { get; set; }

        /// <summary>Where the next text starts.</summary>
        public PdfPoint TextPosition { get; set; }

        /// <summary>Rotates the coordinates of what is drawn next clockwise by the angle, in degrees.</summary>
        public void RotateTransform(double angle) => _transforms.Add(graphics => graphics.RotateTransform(angle));

        /// <summary>Moves the origin of what is drawn next.</summary>
        public void TranslateTransform(double offsetX, double offsetY) => _transforms.Add(graphics => graphics.TranslateTransform(offsetX, offsetY));

        /// <summary>The size of the text in the current font and size; the font must have the text's characters.</summary>
        public PdfSize MeasureText(string text)
        {
            var graphics = XGraphics.CreateMeasureContext(new XSize(1, 1), XGraphicsUnit.Point, XPageDirection.Downwards);
            var size = graphics.MeasureString(text, Font.ToXFont(FontSize));
            return new PdfSize(size.Width, size.Height);
        }

        /// <summary>Draws the text in the rectangle, aligned as given, in the current font, size and rendering mode.</summary>
        public void DrawString(string text, PdfRectangle bounds, PdfTextAlign align, PdfVerticalAlign verticalAlign)
        {
            var font = Font.ToXFont(FontSize);
            var brush = TextRenderingMode == PdfTextRenderingMode.Invisible
                ? new XSolidBrush(XColor.FromArgb(0, 0, 0, 0))
                : XBrushes.Black;
            var format = new XStringFormat
            {
                Alignment = align == PdfTextAlign.Left ? XStringAlignment.Near : align == PdfTextAlign.Center ? XStringAlignment.Center : XStringAlignment.Far,
                LineAlignment = verticalAlign == PdfVerticalAlign.Top ? XLineAlignment.Near : verticalAlign == PdfVerticalAlign.Center ? XLineAlignment.Center : XLineAlignment.Far,
            };
            _page.Document.Edit(document =>
            {
                using (var graphics = XGraphics.FromPdfPage(document.Pages[_page.Index], XGraphicsPdfPageOptions.Append))
                {
                    _transforms.ForEach(transform => transform(graphics));
                    graphics.DrawString(text, font, brush, new XRect(bounds.Left, bounds.Top, bounds.Width, bounds.Height), format);
                }
            });
        }

        /// <summary>Draws an added image with one page unit per pixel, its top left corner at the position.</summary>
        public void DrawImage(PdfImage image, PdfPoint position) => _page.Document.Edit(document =>
        {
            using (var graphics = XGraphics.FromPdfPage(document.Pages[_page.Index], XGraphicsPdfPageOptions.Append))
            using (var picture = XImage.FromStream(new MemoryStream(image.AddedData)))
            {
                _transforms.ForEach(transform => transform(graphics));
                graphics.DrawImage(picture, position.X, position.Y, image.Width, image.Height);
            }
        });
    }

    public enum PdfTextRenderingMode
    {
        Fill,
        Invisible
    }

    public enum PdfTextAlign
    {
        Left,
        Center,
        Right
    }

    public enum PdfVerticalAlign
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>The standard fonts that every PDF reader has.</summary>
    public enum PdfBuiltInFont
    {
        Helvetica,
        HelveticaBold,
        CourierBold
    }
}
