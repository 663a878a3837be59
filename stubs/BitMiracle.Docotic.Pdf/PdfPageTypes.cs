namespace BitMiracle.Docotic.Pdf
{
    public enum PdfRotation
    {
        None,
        Rotate90,
        Rotate180,
        Rotate270,

        // The names part 204 uses for the same turns.
        NoRotation = None,
        Deg90 = Rotate90,
        Deg180 = Rotate180,
        Deg270 = Rotate270,

        // The names part 432 uses.
        R90 = Rotate90,
        R180 = Rotate180,
        R270 = Rotate270,

        // The name part 313 uses.
        Rotate0 = None
    }

    public sealed class PdfTextExtractionOptions
    {
        /// <summary>Keeps the words' places on their lines (with spaces) instead of plain text in reading order.</summary>
        public bool WithFormatting { get; set; }
    }

    /// <summary>A page box in PDF units, measured from the bottom left corner.</summary>
    public sealed class PdfBox
    {
        internal PdfBox(double left, double bottom, double width, double height)
        {
            Left = left;
            Bottom = bottom;
            Width = width;
            Height = height;
        }

        public double Left { get; }
        public double Bottom { get; }
        public double Width { get; }
        public double Height { get; }

        /// <summary>The box measured from the top left corner of a page of the given height.</summary>
        public PdfRectangle ToRectangle(double pageHeight) => new PdfRectangle(Left, pageHeight - Bottom - Height, Width, Height);
    }

    public sealed class PdfRectangle
    {
        public PdfRectangle(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }
        public double Top { get; }
        public double Width { get; }
        public double Height { get; }
        public double Right => Left + Width;
        public double Bottom => Top + Height;
        public PdfPoint Location => new PdfPoint(Left, Top);
        public PdfSize Size => new PdfSize(Width, Height);

        public static implicit operator PdfRectangle(System.Drawing.Rectangle rectangle) =>
            new PdfRectangle(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);

        /// <summary>True when the rectangles share some area (edges that only touch don't count).</summary>
        public bool IntersectsWith(PdfRectangle other) =>
            Left < other.Right && other.Left < Right && Top < other.Bottom && other.Top < Bottom;

        public System.Drawing.RectangleF ToRectangleF() => new System.Drawing.RectangleF((float)Left, (float)Top, (float)Width, (float)Height);
    }

    public sealed class PdfPermissions
    {
        internal PdfPermissions(bool isOwner)
        {
            IsOwner = isOwner;
        }

        /// <summary>The document is not protected, or was opened with its owner password.</summary>
        public bool IsOwner { get; }
    }
}
