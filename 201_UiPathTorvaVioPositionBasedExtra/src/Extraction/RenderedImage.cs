/*
 * Holds a bitmap and a scale, both set once in the constructor, which passes the bitmap to
 * Check.NotNull first.
 */
using System.Drawing;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal class RenderedImage
    {
        public readonly Bitmap Bitmap;
        public readonly double Scale;

        public RenderedImage(Bitmap bitmap, double scale)
        {
            Check.NotNull(bitmap, nameof(bitmap));

            this.Bitmap = bitmap;
            this.Scale = scale;
        }
    }
}
