/*
 * Decides whether an image reaches the pixel limit and, if so, computes dimensions that keep the
 * aspect ratio while falling below it.
 */
using System;
using System.Drawing;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal static class ImageConstraints
    {
        /// <summary>
        /// Maximum number of pixels for DU
        /// </summary>
        private const int MaxPixels = 1_00_000;

        public static bool IsResizeNecessary(Image image, out int newWidth, out int newHeight)
        {
            newWidth = image.Width;
            newHeight = image.Height;

            var pixels = image.Width * image.Height;
            // Strict comparison: an image of exactly 100000 pixels is resized.
            if (pixels < MaxPixels)
            {
                return false;
            }

            // Dividing by MaxPixels - 1 keeps the floored product under the limit; for 400x300
            // (120000 pixels) the factor is about 1.0955, giving 365x273 = 99645.
            var reductionFactor = Math.Sqrt((double)pixels / (MaxPixels - 1));
            newWidth = (int)Math.Floor((double)image.Width / reductionFactor);
            newHeight = (int)Math.Floor((double)image.Height / reductionFactor);

            return true;
        }
    }
}
