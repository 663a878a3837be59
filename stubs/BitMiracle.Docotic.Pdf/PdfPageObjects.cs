using System.Collections.Generic;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>Something painted on a page: text, a path or an image. Coordinates are measured from the top left corner.</summary>
    public abstract class PdfPageObject
    {
    }

    /// <summary>
    /// Which objects <see cref="PdfPage.GetObjects"/> returns. This stand-in always gives the objects inside
    /// form XObjects as page objects of their own.
    /// </summary>
    public sealed class PdfObjectExtractionOptions
    {
        public bool FlattenXObjects { get; set; }
    }

    /// <summary>A word of text with the matrix of its direction (rotation only, the offset at its baseline start).</summary>
    public sealed class PdfTextData : PdfPageObject
    {
        private readonly IReadOnlyList<PdfTextData> _characters;

        internal PdfTextData(string text, PdfRectangle bounds, PdfMatrix transformationMatrix)
            : this(text, bounds, transformationMatrix, new PdfFont(string.Empty), 0, null)
        {
        }

        internal PdfTextData(string text, PdfRectangle bounds, PdfMatrix transformationMatrix, PdfFont font, double fontSize,
            IReadOnlyList<PdfTextData> characters)
        {
            Text = text;
            Bounds = bounds;
            TransformationMatrix = transformationMatrix;
            Font = font;
            FontSize = fontSize;
            _characters = characters;
        }

        public string Text { get; }
        public PdfRectangle Bounds { get; }
        public PdfMatrix TransformationMatrix { get; }

        /// <summary>The font of the text (of its first character).</summary>
        public PdfFont Font { get; }

        /// <summary>The font size, in points, as painted.</summary>
        public double FontSize { get; }

        /// <summary>The text's characters, one text object each; a single character is its own only character.</summary>
        public PdfCollection<PdfTextData> GetCharacters() =>
            new PdfCollection<PdfTextData>(new List<PdfTextData>(_characters ?? new[] { this }));
    }

    /// <summary>An image as painted on a page: where, and which image.</summary>
    public sealed class PdfPaintedImage : PdfPageObject
    {
        internal PdfPaintedImage(PdfRectangle bounds, PdfImage image)
        {
            Bounds = bounds;
            Image = image;
        }

        public PdfRectangle Bounds { get; }
        public PdfImage Image { get; }
    }

    /// <summary>
    /// A painted path; its points are already in page coordinates, so it is never transformed here.
    /// </summary>
    public sealed class PdfPath : PdfPageObject
    {
        internal PdfPath(IReadOnlyList<PdfSubpath> subpaths)
        {
            Subpaths = subpaths;
        }

        public IReadOnlyList<PdfSubpath> Subpaths { get; }
        public bool IsTransformed => false;
        public PdfMatrix TransformationMatrix => PdfMatrix.Identity;
    }

    public sealed class PdfSubpath
    {
        internal PdfSubpath(IReadOnlyList<PdfPathSegment> segments)
        {
            Segments = segments;
        }

        public IReadOnlyList<PdfPathSegment> Segments { get; }
    }

    public enum PdfPathSegmentType
    {
        Point,
        Line,
        Bezier,
        Rectangle,
        CloseSubpath
    }

    public abstract class PdfPathSegment
    {
        public abstract PdfPathSegmentType Type { get; }
    }

    /// <summary>A subpath that is only a point.</summary>
    public sealed class PdfPointSegment : PdfPathSegment
    {
        internal PdfPointSegment(PdfPoint value) => Value = value;
        public PdfPoint Value { get; }
        public override PdfPathSegmentType Type => PdfPathSegmentType.Point;
    }

    public sealed class PdfLineSegment : PdfPathSegment
    {
        internal PdfLineSegment(PdfPoint start, PdfPoint end)
        {
            Start = start;
            End = end;
        }

        public PdfPoint Start { get; }
        public PdfPoint End { get; }
        public override PdfPathSegmentType Type => PdfPathSegmentType.Line;
    }

    public sealed class PdfBezierSegment : PdfPathSegment
    {
        internal PdfBezierSegment(PdfPoint start, PdfPoint firstControl, PdfPoint secondControl, PdfPoint end)
        {
            Start = start;
            FirstControl = firstControl;
            SecondControl = secondControl;
            End = end;
        }

        public PdfPoint Start { get; }
        public PdfPoint FirstControl { get; }
        public PdfPoint SecondControl { get; }
        public PdfPoint End { get; }
        public override PdfPathSegmentType Type => PdfPathSegmentType.Bezier;
    }

    public sealed class PdfRectangleSegment : PdfPathSegment
    {
        internal PdfRectangleSegment(PdfRectangle bounds) => Bounds = bounds;
        public PdfRectangle Bounds { get; }
        public override PdfPathSegmentType Type => PdfPathSegmentType.Rectangle;
    }

    /// <summary>The line that closes a subpath, from its last point back to its first.</summary>
    public sealed class PdfCloseSubpathSegment : PdfPathSegment
    {
        internal PdfCloseSubpathSegment(PdfPoint start, PdfPoint end)
        {
            Start = start;
            End = end;
        }

        public PdfPoint Start { get; }
        public PdfPoint End { get; }
        public override PdfPathSegmentType Type => PdfPathSegmentType.CloseSubpath;
    }
}
