// Stand-in for the AForge.NET imaging library: image format conversion.
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging
{
    public static class Image
    {
        /// <summary>Copies the bitmap into the given format (8bpp indexed becomes grayscale).</summary>
        public static Bitmap Clone(Bitmap source, PixelFormat format)
        {
            if (format == PixelFormat.Format8bppIndexed)
                return Pixels.ToGray(source);
            return Pixels.ToColor(source, format);
        }
    }
}
