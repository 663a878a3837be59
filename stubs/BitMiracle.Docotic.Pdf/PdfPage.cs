using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using PigPath = UglyToad.PdfPig.Core.PdfSubpath;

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
            Canvas = new PdfCanvas(this);
        }

        internal PdfDocument Document => _document;

        internal int Index => _index;

        private Page Page => _document.Reader.GetPage(_index + 1);

        public PdfBox MediaBox => ToBox(Page.MediaBox.Bounds);

        public PdfBox CropBox => ToBox(Page.CropBox.Bounds);

        /// <summary>Width of the crop box, in points; setting it sets the page's boxes.</summary>
        public double Width
        {
            get => Page.CropBox.Bounds.Width;
            set => _document.Edit(document => SetSize(document.Pages[_index], value, Height));
        }

        /// <summary>Height of the crop box, in points; setting it sets the page's boxes.</summary>
        public double Height
        {
            get => Page.CropBox.Bounds.Height;
            set => _document.Edit(document => SetSize(document.Pages[_index], Width, value));
        }

        public PdfRotation Rotation => (PdfRotation)(Page.Rotation.Value / 90 % 4);

        public PdfCanvas Canvas { get; }

        /// <summary>The form fields' widgets on the page.</summary>
        public PdfCollection<PdfControl> Controls => PdfControl.ReadControls(this);

        /// <summary>The number of form field widgets on the page.</summary>
        public int ControlCount => Controls.Count;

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

        public IEnumerable<PdfImage> GetImages() => Page.GetImages().Select(image => new PdfImage(image, this)).ToList();

        /// <summary>The images as painted, each with its bounds on the page.</summary>
        public PdfCollection<PdfPaintedImage> GetPaintedImages() =>
            new PdfCollection<PdfPaintedImage>(Page.GetImages().Select(image => new PdfPaintedImage(ToTopLeft(image.Bounds), new PdfImage(image, this))).ToList());

        /// <summary>The words (one text object each), paths and painted images of the page, in that order.</summary>
        public PdfCollection<PdfPageObject> GetObjects() => GetObjects(new PdfObjectExtractionOptions());

        public PdfCollection<PdfPageObject> GetObjects(PdfObjectExtractionOptions options)
        {
            var page = Page;
            var objects = new List<PdfPageObject>();
            foreach (var word in page.GetWords())
            {
                var letter = word.Letters[0];
                var dx = letter.EndBaseLine.X - letter.StartBaseLine.X;
                var dy = letter.EndBaseLine.Y - letter.StartBaseLine.Y;
                var length = Math.Sqrt(dx * dx + dy * dy);
                var (cos, sin) = length > 0 ? (dx / length, dy / length) : (1.0, 0.0);
                var matrix = new PdfMatrix(cos, sin, -sin, cos, letter.StartBaseLine.X, letter.StartBaseLine.Y);
                var characters = word.Letters
                    .Select(character => new PdfTextData(character.Value, ToTopLeft(character.GlyphRectangle), matrix,
                        ToFont(character), character.PointSize, null))
                    .ToList();
                objects.Add(new PdfTextData(word.Text, ToTopLeft(word.BoundingBox), matrix, ToFont(letter), letter.PointSize, characters));
            }

            foreach (var path in page.Paths)
            {
                objects.Add(new PdfPath(path.Select(ToSubpath).ToList()));
            }

            objects.AddRange(GetPaintedImages());
            return new PdfCollection<PdfPageObject>(objects);
        }

        /// <summary>Draws the page into an image (PDFium) and writes it to the stream.</summary>
        public void Save(Stream stream, PdfDrawOptions options) =>
            Pdfium.RenderPage(_document.Data, _document.Password, _index, options, stream);

        internal PdfRectangle ToTopLeft(UglyToad.PdfPig.Core.PdfRectangle bounds) =>
            new PdfRectangle(bounds.Left, Height - bounds.Top, bounds.Width, bounds.Height);

        private PdfPoint ToTopLeft(UglyToad.PdfPig.Core.PdfPoint point) => new PdfPoint(point.X, Height - point.Y);

        private PdfSubpath ToSubpath(PigPath subpath)
        {
            if (subpath.IsDrawnAsRectangle && subpath.GetBoundingRectangle() is UglyToad.PdfPig.Core.PdfRectangle rectangle)
            {
                return new PdfSubpath(new PdfPathSegment[] { new PdfRectangleSegment(ToTopLeft(rectangle)) });
            }

            var segments = new List<PdfPathSegment>();
            PdfPoint first = default, current = default;
            foreach (var command in subpath.Commands)
            {
                switch (command)
                {
                    case PigPath.Move move:
                        first = current = ToTopLeft(move.Location);
                        break;
                    case PigPath.Line line:
                        segments.Add(new PdfLineSegment(ToTopLeft(line.From), current = ToTopLeft(line.To)));
                        break;
                    case PigPath.CubicBezierCurve curve:
                        segments.Add(new PdfBezierSegment(ToTopLeft(curve.StartPoint), ToTopLeft(curve.FirstControlPoint),
                            ToTopLeft(curve.SecondControlPoint), current = ToTopLeft(curve.EndPoint)));
                        break;
                    case PigPath.BezierCurve curve:
                        segments.Add(new PdfLineSegment(ToTopLeft(curve.StartPoint), current = ToTopLeft(curve.EndPoint)));
                        break;
                    case PigPath.Close _:
                        segments.Add(new PdfCloseSubpathSegment(current, first));
                        current = first;
                        break;
                }
            }

            if (segments.Count == 0)
            {
                segments.Add(new PdfPointSegment(first));
            }

            return new PdfSubpath(segments);
        }

        /// <summary>
        /// The letter's font, bold or italic by its descriptor or its name ("Arial,Bold", "Courier-Oblique"); PDF fonts
        /// carry no underline, so it is never underlined.
        /// </summary>
        private static PdfFont ToFont(Letter letter)
        {
            var name = letter.FontName ?? string.Empty;
            bool Named(string style) => name.IndexOf(style, StringComparison.OrdinalIgnoreCase) >= 0;
            return new PdfFont(name, letter.Font?.IsBold == true || Named("Bold"),
                letter.Font?.IsItalic == true || Named("Italic") || Named("Oblique"));
        }

        private static void SetSize(PdfSharp.Pdf.PdfPage page, double width, double height)
        {
            page.Elements.Remove("/CropBox");
            page.MediaBox = new PdfSharp.Pdf.PdfRectangle(new XRect(0, 0, width, height));
        }

        private static PdfBox ToBox(UglyToad.PdfPig.Core.PdfRectangle bounds) =>
            new PdfBox(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
    }
}
