using System.Drawing;
using System.Drawing.Imaging;

namespace Enterprise.Tests.P337
{
    internal static class Images
    {
        /// <summary>A blank bitmap with a screen resolution (Mono leaves new bitmaps at 0 dpi).</summary>
        public static Bitmap New(int width, int height, PixelFormat format = PixelFormat.Format32bppArgb)
        {
            var image = new Bitmap(width, height, format);
            image.SetResolution(96, 96);
            return image;
        }
    }
}
