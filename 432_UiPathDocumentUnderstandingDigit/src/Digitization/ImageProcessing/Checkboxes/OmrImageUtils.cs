/*
 * Pixel-level helpers for 8-bit single-channel checkbox images: they blacken blob pixels, paint
 * the row and column spans of blobs white, close short white gaps between black runs on each row,
 * and decide whether a box interior is dark enough to count as checked. Every write goes straight
 * through the Mat data pointer at offset y * Width + x, so rows must be exactly Width bytes apart
 * and coordinates must lie inside the image. The gap-closing pass carries three run counters along
 * each row from left to right, so the order in which columns are visited matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes
{
    internal static class OmrImageUtils
    {
        #region PreprocessShreds

        /// <summary>
        /// Sets every listed pixel of every blob to 0 (black); a pixel listed twice is simply
        /// written twice with the same value.
        /// </summary>
        public static unsafe void FillOnlyOverLabels(Mat image, Blob[] blobsOfOriginalImage)
        {
            Check.Condition(OpenCVUtils.IsGrayscale(image), "Expected 8bpp grayscale image");

            var basePtr = (byte*)image.DataPointer;

            foreach (var labelBlob in blobsOfOriginalImage)
            {
                foreach (var labelPixel in labelBlob.CoveredPixelCoordinates)
                {
                    basePtr[labelPixel.Y * image.Width + labelPixel.X] = 0;
                }
            }
        }

        /// <summary>
        /// Per blob, paints 255 across each covered row from its leftmost to its rightmost pixel,
        /// then down each covered column from its top to its bottom pixel, so gaps inside the blob
        /// outline turn white as well.
        /// </summary>
        public static void FillBetweenLabelBoundaries(Mat image, Blob[] blobsToFill)
        {
            Check.Condition(OpenCVUtils.IsGrayscale(image), "Expected 8bpp grayscale image");

            foreach (var blob in blobsToFill)
            {
                FillHorizontal(blob, image);
                FillVertical(blob, image);
            }
        }

        private static void FillHorizontal(Blob blob, Mat image)
        {
            // Reduces each row group to its minimum and maximum X; for example, pixels (2,5) and
            // (7,5) make row 5 white from x=2 to x=7.
            foreach (var row in blob.CoveredPixelCoordinates.GroupBy(p => p.Y)
                                    .Select(g => (g.Key, g.Select(c => c.X).ToArray()))
                                    .Select(a => (a.Item1, a.Item2.Min(), a.Item2.Max())).OrderBy(g => g.Item1)
                                    .ToArray())
            {
                for (ushort x = row.Item2; x <= row.Item3; x++)
                {
                    SetPixel(image, x, row.Item1, 255);
                }
            }
        }

        private static void FillVertical(Blob blob, Mat image)
        {
            foreach (var column in blob.CoveredPixelCoordinates.GroupBy(p => p.X)
                .Select(g => (g.Key, g.Select(c => c.Y).ToArray()))
                .Select(a => (a.Item1, a.Item2.Min(), a.Item2.Max())).OrderBy(g => g.Item1)
                .ToArray())
            {
                for (ushort y = column.Item2; y <= column.Item3; y++)
                {
                    SetPixel(image, column.Item1, y, 255);
                }
            }
        }

        private static void SetPixel(Mat image, int x, int y, byte color)
        {
            unsafe
            {
                byte* basePtr = (byte*) image.DataPointer;

                // No bounds check is made here; callers must pass coordinates inside the image.
                basePtr[y * image.Width + x] = color;
            }
        }


        public static void ApplyHitAndMiss(Mat image)
        {
            Check.Condition(OpenCVUtils.IsGrayscale(image), "Expected 8bpp grayscale image");

            ApplyHitAndMissHorizontally(image);
        }

        //This method traverses every pixel in each row and if there is a pattern of black-white-black, fills the white with black
        private static unsafe void ApplyHitAndMissHorizontally(Mat image)
        {
            byte* basePtr = (byte*)image.DataPointer;

            for (int i = 0; i < image.Height; i++)
            {
                // The counters restart on each row, so a black or white run never carries over
                // into the next row.
                int blackIntervalCount1 = 0, whiteIntervalCount = 0, blackIntervalCount2 = 0;

                for (int j = 0; j < image.Width; j++)
                {
                    IterateHitAndMiss(basePtr, i, j, image.Width, ref blackIntervalCount1, ref whiteIntervalCount, ref blackIntervalCount2, maxWhitePixelRange: 3, intervalDifferenceThreshold: 2);
                }
            }
        }

        /// <summary>
        /// Advances a per-row state machine of three runs: first black run, white gap, second black
        /// run. Black pixels lengthen the first run until a white pixel has been seen, then
        /// lengthen the second run, and the pattern is tested after each second-run pixel and
        /// filled as soon as it passes. A white pixel after a second run restarts with that run as
        /// the new first run; white pixels before any black pixel on the row are ignored.
        /// </summary>
        private static unsafe void IterateHitAndMiss(byte* basePtr, int i, int j, int width, ref int blackIntervalCount1, ref int whiteIntervalCount, ref int blackIntervalCount2, int maxWhitePixelRange, int intervalDifferenceThreshold)
        {
            if (*GetPointerToValue(basePtr, i, j, width) == 0)
            {
                if (blackIntervalCount1 == 0)
                {
                    blackIntervalCount1++;
                    return;
                }

                if (whiteIntervalCount == 0)
                {
                    blackIntervalCount1++;
                    return;
                }

                blackIntervalCount2++;

                // Trace with the thresholds 3 and 2: the row B B W W B gives counts 2, 2, 1 at
                // j=4; the gap 2 is at most 3, and 2-2 and 1-2 are both at least -2, so the two
                // white pixels are filled.
                if (IsValidInterval(
                    blackIntervalCount1,
                    whiteIntervalCount,
                    blackIntervalCount2,
                    maxWhitePixelRange,
                    intervalDifferenceThreshold))
                {
                    FillHorizontalInterval(basePtr, i, j, width, whiteIntervalCount, blackIntervalCount2);
                    // After a fill the second run becomes the first run of the next pattern; the
                    // filled pixels and the old first run are not counted into it.
                    ResetInterval(ref blackIntervalCount1, ref whiteIntervalCount, ref blackIntervalCount2);
                }
            }
            else {
                if (blackIntervalCount2 > 0)
                {
                    ResetInterval(ref blackIntervalCount1, ref whiteIntervalCount, ref blackIntervalCount2);
                }

                if (blackIntervalCount1 > 0)
                {
                    whiteIntervalCount++;
                }
            }
        }

        private static bool IsValidInterval(int blackIntervalCount1, int whiteIntervalCount, int blackIntervalCount2,
            int maxWhiteIntervalCount, int intervalDifferenceThreshold)
        {
            if (!(blackIntervalCount1 >= 1 && whiteIntervalCount >= 1 && blackIntervalCount2 >= 1))
            {
                return false;
            }

            // the middle part filled with zero should be comparatively smaller, to be a thin merge line
            if (whiteIntervalCount > maxWhiteIntervalCount)
            {
                return false;
            }

            // the number of white pixels to be filled should have a similar value to the left and right black pixels, to be continuous and thus a line
            if (blackIntervalCount1 - whiteIntervalCount < -intervalDifferenceThreshold)
            {
                return false;
            }

            if (blackIntervalCount2 - whiteIntervalCount < -intervalDifferenceThreshold)
            {
                return false;
            }

            return true;
        }

        private static void ResetInterval(ref int blackIntervalCount1, ref int whiteIntervalCount, ref int blackIntervalCount2)
        {
            // Keeping the second black run as the new first run lets one black run close gaps on
            // both of its sides.
            blackIntervalCount1 = blackIntervalCount2;
            blackIntervalCount2 = 0;
            whiteIntervalCount = 0;
        }

        private static unsafe void FillHorizontalInterval(byte* basePtr, int i, int j, int width, int whiteIntervalCount, int blackIntervalCount2)
        {
            // Starts at the first white pixel (j minus both counts plus one) and stops just before
            // the second black run ending at j; with j=4, gap 2 and second run 1 it covers x=2 and
            // x=3.
            for (int x = j - (whiteIntervalCount + blackIntervalCount2) + 1; x <= j - blackIntervalCount2; x++)
            {
                *GetPointerToValue(basePtr, i, x, width) = 0;
            }
        }

        private static unsafe byte* GetPointerToValue(byte* basePtr, int i, int j, int width)
        {
            return basePtr + i * width + j;
        }

        /// <summary>
        /// Samples the pixels inside the blob's edge outline, shrunk by padding on every side, and
        /// reports checked when at least 5% of them are darker than 128. With no sampled pixels the
        /// threshold is 0, so the result is true; an empty EdgePoints makes Min throw.
        /// </summary>
        public static unsafe bool IsRectangleChecked(Mat preProcessedImage, ExtendedBlob blob, int padding)
        {
            // Keep the blob relevant points only.
            var points = blob.EdgePoints;

            // For example, edge points spanning Y 10 to 50 with padding 5 sample only rows 15 to
            // 45.
            int minY = points.Min(p => p.Y) + padding, maxY = points.Max(p => p.Y) - padding;

            // ~~~ Split the immutable points array by Ys and order by X. ~~~
            //
            var rows = points.Where(p => p.Y >= minY && p.Y <= maxY).GroupBy(p => p.Y)
                .Select(g => new
                {
                    Y = g.Key,
                    Points = g.OrderBy(p => p.X).ToList()
                });


            var pixelValues = new List<int>();

            unsafe 
            {
                var basePtr = (byte*)preProcessedImage.DataPointer;

                foreach (var row in rows)
                {
                    // The points are sorted by X, so first and last are the left and right outline
                    // edges on this row; when they are closer together than twice the padding, the
                    // loop below takes no pixels.
                    var first = row.Points.First();
                    var last = row.Points.Last();

                    for (int x = first.X + padding; x <= last.X - padding; x++)
                    {
                        var ptr = basePtr + row.Y * preProcessedImage.Width + x;
                        pixelValues.Add(*ptr);
                    }
                }
            }

            // For example, 400 sampled pixels need at least 20 dark ones.
            var decisionPercentage = 0.05f * pixelValues.Count;

            // Check if the number of black pixels inside the rectangle equals 5% or more of it's total pixels
            return pixelValues.Count(p => p < 128) >= decisionPercentage;
        }

        /// <summary>
        /// Averages the three color channels; (30, 60, 90) gives 60.
        /// </summary>
        private static int GetPixelValue(Color pixel)
        {
            return (int) ((pixel.R + pixel.G + pixel.B) / 3d);
        }
        #endregion PreprocessShreds
    }
}
