/*
 * Shared pixel-level helpers for the OMR image classes: painting labelled blobs solid black,
 * closing one-pixel gaps in dark strokes, and deciding whether a box interior holds enough dark
 * pixels to count as checked. Both Fill and ApplyHitAndMiss expect a binarized image in which ink
 * is dark on a light background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;

namespace UiPath.TorvaVio.OCR.OMR
{
    internal static class OmrImageUtils
    {
        /// <summary>
        /// Returns a new thresholded 8-bit bitmap the caller owns; the 24-bit working clone is
        /// disposed by the using block. The labels array must come from a blob pass over an image
        /// of the same width as bitmap.
        /// </summary>
        public static Bitmap Fill(Bitmap bitmap, Blob[] blobsOfOriginalImage, int[] blobObjectLabels)
        {
            using (var bitmapCopy = AForge.Imaging.Image.Clone(bitmap, PixelFormat.Format24bppRgb))
            {
                foreach (var blob in blobsOfOriginalImage)
                {
                    // Start and stop are flat indexes into the label array. For width 100 and a
                    // rectangle with Top 2, Left 5, Bottom 4, Right 8, start is 205 and stop is
                    // 308, so rows beginning at 205 and 305 are scanned, 3 columns each.
                    var start = blob.Rectangle.Top * bitmapCopy.Width + blob.Rectangle.Left;
                    var stop = (blob.Rectangle.Bottom - 1) * bitmapCopy.Width + blob.Rectangle.Right;

                    for (var i = start; i < stop; i += bitmapCopy.Width)
                    {
                        for (var j = 0; j < blob.Rectangle.Width; ++j)
                        {
                            var index = i + j;

                            // Only pixels labelled with this blob's ID are painted, so other blobs
                            // overlapping the bounding rectangle stay untouched.
                            if (blobObjectLabels[index] == blob.ID)
                            {
                                var blobColumn = index / bitmap.Width;
                                var blobRow = index - blobColumn * bitmap.Width;

                                bitmapCopy.SetPixel(blobRow, blobColumn, Color.Black);
                            }
                        }
                    }
                }

                // Grayscale then threshold 200 turns the painted copy back into a binary image
                // whose pixels are only black or white.
                var grayscaleImage = new Grayscale(0.2125, 0.7154, 0.0721).Apply(bitmapCopy);

                try
                {
                    new Threshold(200).ApplyInPlace(grayscaleImage);
                    return grayscaleImage;
                }
                catch
                {
                    grayscaleImage?.Dispose();
                    throw;
                }
            }
        }

        /// <summary>
        /// Inverting makes ink the foreground, then each thickening pass sets a background pixel
        /// whose neighbours match the pattern (1 foreground, 0 background, -1 ignored). The first
        /// pattern bridges a one-pixel horizontal gap, the second a vertical one, and the last
        /// inversion restores dark ink.
        /// </summary>
        public static void ApplyHitAndMiss(Bitmap bitmap)
        {
            new Invert().ApplyInPlace(bitmap);

            new HitAndMiss(new short[3, 3]
                {
                    {-1, -1, -1}, 
                    { 1,  0,  1},
                    {-1, -1, -1 }
                }, HitAndMiss.Modes.Thickening)
                .ApplyInPlace(bitmap);

            new HitAndMiss(new short[3, 3]
                {
                    {-1,  1, -1},
                    {-1,  0, -1},
                    {-1,  1, -1 }
                }, HitAndMiss.Modes.Thickening)
                .ApplyInPlace(bitmap);
 
            new Invert().ApplyInPlace(bitmap);
        }

        /// <summary>
        /// Samples the interior of the blob: rows within padding of the top or bottom edge points
        /// are skipped, and on each remaining row the span between its leftmost and rightmost edge
        /// points is shrunk by padding on both sides.
        /// </summary>
        public static bool IsRectangleChecked(Bitmap preProcessedImage, BlobWrapper blob, int padding)
        {
            var points = blob.EdgePoints;
            var minY = points.Min(p => p.Y) + padding;
            var maxY = points.Max(p => p.Y) - padding;
            var linesWithTheirPoints = points.Where(p => p.Y >= minY && p.Y <= maxY).GroupBy(p => p.Y).Select(g => new { Y = g.Key, Points = g.OrderBy(p => p.X).ToList() });
            var pixelsValues = new List<int>();

            foreach (var line in linesWithTheirPoints)
            {
                var firstPoint = line.Points.First();
                var lastPoint = line.Points.Last();

                for (var x = firstPoint.X + padding; x <= lastPoint.X - padding; ++x)
                {
                    var pixel = preProcessedImage.GetPixel(x, line.Y);
                    pixelsValues.Add(GetPixelValue(pixel));
                }
            }

            // At least 5% of the sampled pixels must be darker than 128: 200 samples need 10. When
            // nothing is sampled, 0 meets a threshold of 0 and the result is true.
            var threshold = 0.05f * pixelsValues.Count;

            return pixelsValues.Count(p => p < PixelThreshold) >= threshold;
        }

        private static int GetPixelValue(Color pixel)
        {
            return (int)((pixel.R + pixel.G + pixel.B) / 3.0);
        }

        const int PixelThreshold = 128;
    }
}
