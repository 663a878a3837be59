using System.Drawing;
using System.Drawing.Imaging;

namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    /// <summary>
    /// Bitmap helpers.
    /// </summary>
    internal static class ImageUtils
    {
        /// <summary>
        /// A full copy of the bitmap in its own pixel format; the caller owns it.
        /// </summary>
        public static Bitmap Clone(Bitmap image) => Clone(image, image.PixelFormat);

        /// <summary>
        /// A full copy of the bitmap in the given pixel format; the caller owns it.
        /// </summary>
        public static Bitmap Clone(this Bitmap image, PixelFormat format) =>
            image.Clone(new Rectangle(0, 0, image.Width, image.Height), format);
    }
}
