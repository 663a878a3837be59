using System.Drawing;
using System.Threading;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision
{
    /// <summary>
    /// An image for OCR: a capture of the screen or a given bitmap, read by the engine that the
    /// options name.
    /// </summary>
    public class UiImage
    {
        public Bitmap Bitmap { get; private set; }

        public UiImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>A capture of the screen rectangle.</summary>
        public static UiImage CreateFromScreen(Rectangle region)
        {
            var bitmap = new Bitmap(region.Width, region.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(region.Location, Point.Empty, region.Size);
            }
            return new UiImage(bitmap);
        }

        /// <summary>
        /// A capture of the screen rectangle inside a border of the given size and color;
        /// <paramref name="clearedRegion"/> gets where the capture lies in the result.
        /// </summary>
        public static UiImage CreateFromScreen(Rectangle region, Size border, Color fill, ref Rectangle clearedRegion)
        {
            var bitmap = new Bitmap(region.Width + 2 * border.Width, region.Height + 2 * border.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var capture = CreateFromScreen(region).Bitmap)
            {
                graphics.Clear(fill);
                graphics.DrawImageUnscaled(capture, border.Width, border.Height);
            }
            clearedRegion = new Rectangle(border.Width, border.Height, region.Width, region.Height);
            return new UiImage(bitmap);
        }

        public OCROutput ScrapeOCR(OCROptions options)
        {
            return ScrapeOCR(options, CancellationToken.None);
        }

        public OCROutput ScrapeOCR(OCROptions options, CancellationToken cancellationToken)
        {
            using (var engine = EngineProvider.GetEngine(options.Engine, null))
            {
                return engine.ScrapeAsync(Bitmap, options, cancellationToken).GetAwaiter().GetResult();
            }
        }
    }
}
