// Stand-in for the AForge.NET imaging library: image format conversion.
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging
{
    public static class Image
    {
        /// <summary>Copies the bitmap into the given format (8bpp indexed becomes grayscale).</summary>
        /// <summary>Copies the bitmap in its own format (an 8bpp image keeps its palette).</summary>
        public static Bitmap Clone(Bitmap source)
        {
            if (source.PixelFormat != PixelFormat.Format8bppIndexed)
                return Pixels.ToColor(source, source.PixelFormat);
            var result = new Bitmap(source.Width, source.Height, PixelFormat.Format8bppIndexed);
            result.Palette = source.Palette;
            var pixels = Pixels.Read(source);
            pixels.Write(result);
            return result;
        }

        public static Bitmap Clone(Bitmap source, PixelFormat format)
        {
            if (format == PixelFormat.Format8bppIndexed)
                return Pixels.ToGray(source);
            return Pixels.ToColor(source, format);
        }
    }
}
