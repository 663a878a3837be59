using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>A page of a <see cref="PdfDocument"/>, by its zero-based index.</summary>
    public sealed class PdfPage
    {
        private readonly PdfDocument _document;
        private readonly int _index;

        internal PdfPage(PdfDocument document, int index)
        {
            _document = document;
            _index = index;
        }

        private Page Page => _document.Reader.GetPage(_index + 1);

        public PdfBox MediaBox => ToBox(Page.MediaBox.Bounds);

        public PdfBox CropBox => ToBox(Page.CropBox.Bounds);

        /// <summary>Width of the crop box, in points.</summary>
        public double Width => Page.CropBox.Bounds.Width;

        /// <summary>Height of the crop box, in points.</summary>
        public double Height => Page.CropBox.Bounds.Height;

        public PdfRotation Rotation => (PdfRotation)(Page.Rotation.Value / 90 % 4);

        public PdfCanvas Canvas { get; } = new PdfCanvas();

        /// <summary>
        /// The page's text in reading order; with formatting, each line keeps its words at their places,
        /// one character column per average character width.
        /// </summary>
        public string GetText(PdfTextExtractionOptions options)
        {
            var page = Page;
            if (options?.WithFormatting != true)
            {
                return ContentOrderTextExtractor.GetText(page);
            }

            var letters = page.Letters.Where(letter => !string.IsNullOrWhiteSpace(letter.Value)).ToList();
            if (letters.Count == 0)
            {
                return string.Empty;
            }

            var columnWidth = letters.Average(letter => Math.Max(letter.GlyphRectangle.Width, 1));
            var lines = page.GetWords()
                .GroupBy(word => Math.Round(word.BoundingBox.Bottom))
                .OrderByDescending(line => line.Key);
            var text = new StringBuilder();
            foreach (var line in lines)
            {
                var lineText = new StringBuilder();
                foreach (var word in line.OrderBy(word => word.BoundingBox.Left))
                {
                    var column = (int)Math.Round(word.BoundingBox.Left / columnWidth);
                    lineText.Append(' ', Math.Max(lineText.Length == 0 ? 0 : 1, column - lineText.Length));
                    lineText.Append(word.Text);
                }

                text.AppendLine(lineText.ToString());
            }

            return text.ToString();
        }

        public IEnumerable<PdfImage> GetImages() => Page.GetImages().Select(image => new PdfImage(image)).ToList();

        /// <summary>Draws the page into an image (PDFium) and writes it to the stream.</summary>
        public void Save(Stream stream, PdfDrawOptions options) =>
            Pdfium.RenderPage(_document.Data, _document.Password, _index, options, stream);

        private static PdfBox ToBox(UglyToad.PdfPig.Core.PdfRectangle bounds) =>
            new PdfBox(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
    }

    /// <summary>An image painted on a page.</summary>
    public sealed class PdfImage
    {
        private readonly IPdfImage _image;

        internal PdfImage(IPdfImage image)
        {
            _image = image;
        }

        public bool IsMask => _image.IsImageMask;

        public PdfImage Mask => _image.MaskImage == null ? null : new PdfImage(_image.MaskImage);

        /// <summary>Writes the image as PNG; a JPEG image the page holds as such is written as it is.</summary>
        public void Save(Stream stream)
        {
            var data = _image.TryGetPng(out var png) ? png : _image.RawBytes.ToArray();
            stream.Write(data, 0, data.Length);
        }
    }
}
