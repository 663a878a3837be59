using System.Drawing;

namespace BitMiracle.Docotic.Pdf
{
    public enum PdfDrawFormat
    {
        Png,
        Jpeg,
        Tiff
    }

    /// <summary>How a page is drawn into an image: zoom in percent, resolution in dots per inch, background and format.</summary>
    public sealed class PdfDrawOptions
    {
        private PdfDrawOptions(double zoom)
        {
            Zoom = zoom;
        }

        public static PdfDrawOptions Create() => new PdfDrawOptions(100);

        public static PdfDrawOptions CreateZoom(double zoom) => new PdfDrawOptions(zoom);

        /// <summary>The page is drawn to fill the size in pixels (its proportions kept when asked).</summary>
        public static PdfDrawOptions CreateFitSize(PdfSize size, bool keepAspectRatio) =>
            new PdfDrawOptions(100) { FitSize = size, KeepAspectRatio = keepAspectRatio };

        internal PdfSize FitSize { get; private set; }

        internal bool KeepAspectRatio { get; private set; }

        internal double Zoom { get; }

        public double HorizontalResolution { get; set; } = 72;

        public double VerticalResolution { get; set; } = 72;

        public PdfColor BackgroundColor { get; set; } = new PdfRgbColor(System.Drawing.Color.White);

        public PdfDrawFormat Format { get; set; } = PdfDrawFormat.Png;

        /// <summary>Setting the compression chooses the image format it names.</summary>
        public ImageCompressionOptions Compression
        {
            set => Format = value.Format;
        }
    }

    public sealed class ImageCompressionOptions
    {
        private ImageCompressionOptions(PdfDrawFormat format)
        {
            Format = format;
        }

        internal PdfDrawFormat Format { get; }

        public static ImageCompressionOptions CreateTiff() => new ImageCompressionOptions(PdfDrawFormat.Tiff);
    }

    public abstract class PdfColor
    {
        internal abstract Color Color { get; }
    }

    public sealed class PdfRgbColor : PdfColor
    {
        public PdfRgbColor(Color color)
        {
            Color = color;
        }

        public PdfRgbColor(int red, int green, int blue) : this(Color.FromArgb(red, green, blue))
        {
        }

        internal override Color Color { get; }
    }
}
