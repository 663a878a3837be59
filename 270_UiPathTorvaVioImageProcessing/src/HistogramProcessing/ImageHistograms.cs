/*
 * Computes per-column and per-row intensity histograms of a grayscale bitmap using AForge
 * intensity statistics. The image is inverted first unless the caller says it already is, so dark
 * content yields high sums. The flags decide whether the source changes: with isInverted it is
 * read as given, and with canModifySourceImage it is inverted in place and stays inverted.
 * Otherwise a clone is inverted and disposed after the statistics are taken.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using UiPath.TorvaVio.Utils;
using AForgeImaging = AForge.Imaging;
using AForgeFilters = AForge.Imaging.Filters;

namespace UiPath.TorvaVio.ImageProcessing.HistogramProcessing
{
    internal struct ImageHistograms
    {
        public readonly AForge.Math.Histogram HorizontalHistogram;
        public readonly AForge.Math.Histogram VerticalHistogram;

        private ImageHistograms(AForge.Math.Histogram horizontalHistogram, AForge.Math.Histogram verticalHistogram)
        {
            HorizontalHistogram = horizontalHistogram;
            VerticalHistogram = verticalHistogram;
        }

        public static ImageHistograms Create(Bitmap bitmap, bool canModifySourceImage = false,
            bool isInverted = false)
        {
            Check.Condition(HasProperFormat(bitmap), $"Unsupported bitmap format {bitmap.PixelFormat}");

            // isInverted takes precedence: when it is set, canModifySourceImage is ignored.
            var preprocessed = isInverted
                ? bitmap
                : Preprocess(bitmap, canModifySourceImage);

            try
            {
                var horizontalStats = new AForgeImaging.HorizontalIntensityStatistics(preprocessed);
                var verticalStats = new AForgeImaging.VerticalIntensityStatistics(preprocessed);

                return new ImageHistograms(horizontalStats.Gray, verticalStats.Gray);
            }
            finally
            {
                // Only the clone made by Preprocess is disposed here. A caller-owned bitmap,
                // whether read as given or inverted in place, is left to the caller.
                if (!isInverted && !canModifySourceImage)
                {
                    preprocessed?.Dispose();
                }
            }
        }

        private static bool HasProperFormat(Image image)
        {
            if (image.PixelFormat == PixelFormat.Format16bppGrayScale)
            {
                return true;
            }

            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                // An indexed image counts as grayscale only if every palette entry has equal R, G
                // and B.
                return Array.TrueForAll(image.Palette.Entries, color => color.R == color.G && color.G == color.B);
            }

            return false;
        }

        private static Bitmap Preprocess(Bitmap bitmap, bool canModifySourceImage)
        {
            if (canModifySourceImage)
            {
                new AForgeFilters.Invert().ApplyInPlace(bitmap);
                return bitmap;
            }

            // The clone is inverted so the caller's bitmap stays unchanged. If the inversion
            // fails, the clone is disposed before the exception continues.
            var preprocessed = AForgeImaging.Image.Clone(bitmap);
            
            try
            {
                new AForgeFilters.Invert().ApplyInPlace(preprocessed);
                return preprocessed;
            }
            catch
            {
                preprocessed?.Dispose();
                throw;
            }
        }
    }
}
