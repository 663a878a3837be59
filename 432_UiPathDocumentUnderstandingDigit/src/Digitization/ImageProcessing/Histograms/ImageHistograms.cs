/*
 * Builds per-column and per-row intensity sums for a grayscale bitmap. CreateGrayscaleHistogram
 * checks the pixel format and runs BasicFilters.InvertInPlace on the image unless isInverted is
 * set. It then passes the image to CreateHistogram, which reads pixels through LockBits and
 * accumulates both sums in one pass. HorizontalHistogram receives the column sums, one bin per
 * image column, and VerticalHistogram receives the row sums, one bin per row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using UiPath.DocumentUnderstanding.Digitizer.Utils;
namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms
{
    internal struct ImageHistograms
    {
        public readonly Histogram HorizontalHistogram;
        public readonly Histogram VerticalHistogram;

        private ImageHistograms(Histogram horizontalHistogram, Histogram verticalHistogram)
        {
            HorizontalHistogram = horizontalHistogram;
            VerticalHistogram = verticalHistogram;
        }

        /// <summary>
        /// With canModifySourceImage the caller's bitmap itself stays altered by InvertInPlace
        /// after return; otherwise a clone is made. With isInverted the bitmap is used exactly as
        /// given.
        /// </summary>
        public static ImageHistograms CreateGrayscaleHistogram(Bitmap bitmap, bool canModifySourceImage = false, bool isInverted = false)
        {
            Check.Condition(HasProperFormat(bitmap), $"Unsupported bitmap format {bitmap.PixelFormat}");

            var prepessed = isInverted ? bitmap : Preprocess(bitmap, canModifySourceImage);
            try
            {
                return CreateHistogram(prepessed);
            }finally
            {
                // Disposes only the clone that Preprocess created; in the other two cases the
                // bitmap belongs to the caller.
                if (!isInverted && !canModifySourceImage)
                    prepessed?.Dispose();
            }
        }

        private static unsafe ImageHistograms CreateHistogram(Bitmap image)
        {
            // The locked bits are released in the finally below even when the format is rejected.
            BitmapData bmData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, image.PixelFormat);
            // Row sums have one entry per image row and column sums one per column.
            var horizHistData = new int[bmData.Height];
            var vertHistData = new int[bmData.Width];
            try
            {
                if (image.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    byte* dataPtr = (byte*)bmData.Scan0;
                    // At one byte per pixel, the stride beyond the width is row padding: width 10
                    // with stride 12 skips 2 bytes at each row end.
                    int padding = bmData.Stride - bmData.Width;

                    for (int row = 0; row < bmData.Height; row++)
                    {
                        var currHorizSum = 0;

                        for (int col = 0; col < bmData.Width; col++)
                        {
                            // Raw byte values are summed, and HasProperFormat ties this to
                            // palettes where every entry is gray.
                            currHorizSum += *dataPtr;
                            vertHistData[col] += *dataPtr;
                            dataPtr++;
                        }
                        horizHistData[row] = currHorizSum;
                        dataPtr += padding;
                    }
                }
                else if (image.PixelFormat == PixelFormat.Format16bppGrayScale)
                {
                    byte* dataPtr = (byte*)bmData.Scan0;
                    int stride = bmData.Stride;

                    for (int row = 0; row < bmData.Height; row++)
                    {
                        // Each row start is recomputed from the stride, so no padding skip is
                        // needed for 16-bit pixels.
                        ushort* pixel = (ushort*)(dataPtr + stride * row);
                        var currHorizSum = 0;

                        for (int col = 0; col < bmData.Width; col++)
                        {
                            currHorizSum += *pixel;
                            vertHistData[col] += *pixel;
                            pixel++;
                        }
                        horizHistData[row] = currHorizSum;
                    }
                }
                else
                {
                    throw new NotSupportedException("Unsupported image format: " + image.PixelFormat);
                }
            }
            finally
            {
                image.UnlockBits(bmData);
            }

            // Column sums go into the first (horizontal) slot and row sums into the second.
            return new ImageHistograms(new Histogram(vertHistData), new Histogram(horizHistData));
        }

        private static bool HasProperFormat(System.Drawing.Image image)
        {
            if (image.PixelFormat == PixelFormat.Format16bppGrayScale)
                return true;

            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                // The sums use palette indices, not palette colours, so only palettes with R = G =
                // B in every entry are accepted.
                return Array.TrueForAll(image.Palette.Entries,
                    color => color.R == color.G && color.G == color.B);
            }

            return false;
        }

        private static Bitmap Preprocess(Bitmap bitmap, bool canModifySourceImage)
        {
            if (canModifySourceImage)
            {
                // The caller's bitmap is changed and returned, so CreateGrayscaleHistogram must
                // not dispose it.
                BasicFilters.InvertInPlace(bitmap);
                return bitmap;
            }

            // The clone keeps the source untouched; if processing the clone fails, it is disposed
            // before the exception propagates.
            var clone = ImageUtils.Clone(bitmap);
            try
            {
                BasicFilters.InvertInPlace(clone);
                return clone;
            }
            catch
            {
                clone?.Dispose();
                throw;
            }
        }
    }
}
