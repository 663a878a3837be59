using System.Drawing;
using System.Drawing.Imaging;
using AForge.Imaging.Filters;
using AForgeImaging = AForge.Imaging;

namespace UiPath.TorvaVio.ImageProcessing.BackgroundRemoval
{
    internal static class ImageUtils
    {
        private const int BlackAndWhiteThreshold = 128;

        /// <summary>
        /// An 8bpp grayscale copy holding only black (0) and white (255): pixels darker than the
        /// middle gray become black.
        /// </summary>
        public static Bitmap MakeBlackAndWhiteImage(Image image)
        {
            using (var source = new Bitmap(image))
            {
                var result = AForgeImaging.Image.Clone(source, PixelFormat.Format8bppIndexed);
                new Threshold(BlackAndWhiteThreshold).ApplyInPlace(result);
                return result;
            }
        }

        /// <summary>
        /// The number of black pixels of an 8bpp black and white image.
        /// </summary>
        public static int CountBlackPixels(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            try
            {
                var row = new byte[data.Stride];
                var count = 0;
                for (var y = 0; y < bitmap.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                    for (var x = 0; x < bitmap.Width; x++)
                        if (row[x] == 0)
                            count++;
                }
                return count;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
