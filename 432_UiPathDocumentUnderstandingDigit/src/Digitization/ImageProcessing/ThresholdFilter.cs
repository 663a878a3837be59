/*
 * Binarizes an 8bpp grayscale bitmap in place, using a threshold found from its own histogram.
 * AutoThreshold locks the bitmap and builds a 256-bin histogram. It then moves the threshold
 * toward the midpoint of the mean gray levels below and above it, clamps it to the caller's range,
 * and rewrites every pixel as 0 or 255. Pixel bytes are read directly as gray levels, which
 * matches the palette GrayscaleFilter builds, where index i is gray i.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    /// <summary>
    /// Global auto-threshold, computed iteratively from the mean values of the image histogram.
    /// </summary>
    internal static class ThresholdFilter
    {
        public const byte MinimumRecommendedThreshold = 30;
        public const byte MaximumRecommendedThreshold = 240;

        public static void AutoThreshold(Bitmap bitmap, byte minThreshold = 30, byte maxThreshold = 240)
        {
            // The computed threshold is discarded.
            AutoThreshold(bitmap, out _, minThreshold, maxThreshold);
        }

        public static void AutoThreshold(Bitmap bitmap, out byte threshold, byte minThreshold = 30, byte maxThreshold = 240)
        {
            Check.Condition(
                bitmap.PixelFormat == PixelFormat.Format8bppIndexed,
                "Expected a 8bpp grayscale image");

            Check.Condition(
                bitmap.Palette.Entries.Length == 256,
                "Expected a full grayscale palette");

            var bitmapData = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadWrite,
                bitmap.PixelFormat);

            try
            {
                var histogram = CalculateHistogram(bitmapData);

                // The clamp runs after detection, so with the defaults a computed 250 is applied
                // as 240.
                threshold = (byte)CalculateThreshold(histogram);
                threshold = Math.Max(threshold, minThreshold);
                threshold = Math.Min(threshold, maxThreshold);
                ApplyThreshold(bitmapData, threshold);
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }
        }

        private static unsafe void ApplyThreshold(BitmapData image, byte threshold)
        {
            byte* ptr = (byte*)image.Scan0.ToPointer();
            // There is one byte per pixel, so Stride minus Width is the row padding skipped after
            // each row.
            int offset = image.Stride - image.Width;

            for (int y = 0; y < image.Height; y++)
            {
                // Only values strictly above the threshold become 255, so a pixel equal to the
                // threshold turns 0.
                for (int x = 0; x < image.Width; x++, ptr++)
                {
                    *ptr = ((*ptr) > threshold) ? (byte)(255) : (byte)(0);
                }

                ptr += offset;
            }
        }

        private static int CalculateThreshold(int[] histogram)
        {
            int threshold;
            // Example: with half the pixels at 20 and half at 220, starting from 128 the two means
            // are 20 and 220, so the next threshold is 120. The means then stay the same, the
            // change is not above 1, and 120 is returned. The loop also stops after 100 rounds.
            int newThreshold = 128;
            int i = 0;
            do
            {
                threshold = newThreshold;
                double? hueAverages = WeightedAvg(0, newThreshold, histogram);
                double? saturationAverages = WeightedAvg(newThreshold, 256, histogram);

                // When one side is empty, the other side's mean is used alone. An image with no
                // pixels leaves both averages null, and .Value then throws
                // InvalidOperationException.
                if (hueAverages.HasValue == false)
                {
                    newThreshold = (int)saturationAverages.Value;
                }
                else if (saturationAverages.HasValue == false)
                {
                    newThreshold = (int)hueAverages.Value;
                }
                else
                {
                    newThreshold = (int)((saturationAverages + hueAverages) / 2).Value;
                }
                i++;
            } while (Math.Abs(threshold - newThreshold) > 1 && i < 100);

            return newThreshold;
        }

        private static double? WeightedAvg(int start, int end, int[] histogram)
        {
            double avg = 0;
            int sum = 0;
            for (int i = start; i < end; i++)
            {
                // The product is taken in double, as for large images it can exceed int range.
                avg += (double)i * histogram[i];
                sum += histogram[i];
            }

            // Null marks a range with no pixels, which lets CalculateThreshold tell an empty side
            // apart from a mean of 0.
            return sum == 0 ? null : avg / sum;
        }

        private static unsafe int[] CalculateHistogram(BitmapData image)
        {
            var histogram = new int[256];
            byte* pixel = (byte*)image.Scan0;
            int offset = image.Stride - image.Width;

            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++, pixel++)
                {
                    histogram[*pixel]++;
                }

                pixel += offset;
            }

            return histogram;
        }
    }
}
