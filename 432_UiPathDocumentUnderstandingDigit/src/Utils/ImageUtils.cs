using System;
using System.Drawing;
using System.Drawing.Imaging;
using UiPath.DocumentUnderstanding.Digitizer.Exceptions;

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

        /// <summary>
        /// Largest width and height of a page image (the size a page is drawn at, at most).
        /// </summary>
        public const int MaxImageWidth = 3000;
        public const int MaxImageHeight = 4000;

        /// <summary>
        /// Largest width or height of an input image that is read at all.
        /// </summary>
        public const int MaxInputImageSide = 10000;

        /// <exception cref="InvalidImageSizeException">A side of the image is longer than <see cref="MaxInputImageSide"/>.</exception>
        public static void ValidateImageSize(Image image)
        {
            if (image.Width > MaxInputImageSide || image.Height > MaxInputImageSide)
            {
                throw new InvalidImageSizeException(
                    $"The image is {image.Width}x{image.Height} pixels; its sides may be at most {MaxInputImageSide} pixels");
            }
        }

        /// <summary>
        /// Turns and flips the image as its EXIF orientation says; true when it was changed.
        /// </summary>
        public static bool CorrectOrientationAndFlip(Image image) =>
            UiPath.TorvaVio.Utils.ImageProcessingUtils.CorrectOrientationAndFlip(image);

        /// <summary>
        /// The size the image is drawn at, within <see cref="MaxImageWidth"/> by <see cref="MaxImageHeight"/>
        /// pixels with its proportions kept, and the scale from the image to it.
        /// </summary>
        public static (Size size, double scale) GetAdjustedSizeForImage(Image image)
        {
            if (image.Width <= MaxImageWidth && image.Height <= MaxImageHeight)
            {
                return (image.Size, 1.0);
            }

            var scale = Math.Min((double)MaxImageWidth / image.Width, (double)MaxImageHeight / image.Height);
            return (new Size(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))), scale);
        }

        /// <summary>
        /// A new bitmap of the given size and pixel format with the image drawn over a white background,
        /// so transparent pixels become white; the caller owns it.
        /// </summary>
        public static Bitmap ConvertWithFillBackGround(Image original, PixelFormat pixelFormat, Size size)
        {
            var result = new Bitmap(size.Width, size.Height, pixelFormat);
            try
            {
                using (var graphics = Graphics.FromImage(result))
                {
                    graphics.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height);
                    graphics.DrawImage(original, 0, 0, size.Width, size.Height);
                }
            }
            catch
            {
                result.Dispose();
                throw;
            }

            return result;
        }
    }
}
