/*
 * Converts a 24bpp or 32bpp color bitmap into a new 8bpp indexed bitmap whose bytes hold luminance
 * values. Apply locks both bitmaps, reads each pixel through GetRGB, weights it with
 * GetGrayscalePixel and writes the resulting byte. The output first gets a palette in which index
 * i is gray level i, so each stored byte displays as its own brightness. The caller owns the
 * returned bitmap; on failure it is disposed and the exception is rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    /// <summary>
    /// AForge-based grayscale image filter.
    /// </summary>
    internal static class GrayscaleFilter
    {
        /// <summary>
        /// The three weights sum to 1, so white (255, 255, 255) maps to 255 and every result fits
        /// in a byte.
        /// </summary>
        private const double RedCoefficient = 0.299;
        private const double GreenCoefficient = 0.587;
        private const double BlueCoefficient = 0.114;

        /// <summary>
        /// Apply grayscale filter. Converts a color image to its grayscale representation using a given set of coefficients.
        /// </summary>
        /// <param name="input">Original color image</param>
        /// <returns>A grayscale (single channel) representation of the input image with an adjusted gray color palette.</returns>
        /// <remarks>The formula is taken from https://aforge-framework.googlecode.com/hg/Sources/Imaging/Formats/GrayscaleY.cs' YUY2 to BGR </remarks>
        public static unsafe Bitmap Apply(Bitmap input)
        {
            Check.Condition(
                input.PixelFormat == PixelFormat.Format24bppRgb
                || input.PixelFormat == PixelFormat.Format32bppArgb,
                $"Can only process 24bpp RGB or 32bpp ARGB images, image is: {input.PixelFormat}");

            var output = new Bitmap(input.Width, input.Height, PixelFormat.Format8bppIndexed);
            try
            {
                // The Palette getter returns a palette object whose changes only take effect once
                // it is assigned back to the bitmap. That is why the edited palette is stored
                // here.
                output.Palette = GetGrayscaleColorPalette(output);
                var rectangle = new Rectangle(0, 0, input.Width, input.Height);

                var inputData = input.LockBits(rectangle, ImageLockMode.ReadOnly, input.PixelFormat);
                var outputData = output.LockBits(rectangle, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                try
                {
                    byte* inputScan0 = (byte*)inputData.Scan0.ToPointer();
                    byte* outputScan0 = (byte*)outputData.Scan0.ToPointer();

                    for (int y = 0; y < inputData.Height; y++)
                    {
                        for (int x = 0; x < inputData.Width; x++)
                        {
                            var (red, green, blue) = GetRGB(inputData, inputScan0, y, x);
                            byte grayscale = GetGrayscalePixel(red, green, blue);
                            // Rows are padded to a multiple of four bytes, so the row offset uses
                            // Stride rather than Width. A 10-pixel-wide output, for example, has a
                            // stride of 12.
                            outputScan0[y * outputData.Stride + x] = grayscale;
                        }
                    }
                    // The finally block unlocks both bitmaps before the bitmap reaches the caller.
                    return output;
                }
                finally
                {
                    input.UnlockBits(inputData);
                    output.UnlockBits(outputData);
                }
            }
            catch
            {
                output?.Dispose();
                throw;
            }
        }

        private static unsafe (byte red, byte green, byte blue) GetRGB(BitmapData inputData, byte* inputDataScan0, int y, int x)
        {
            // GDI+ stores pixels in memory as blue, green, red, then alpha for 32bpp. The offsets
            // therefore run in that order, and alpha is ignored.
            int pixelByteCount = inputData.PixelFormat == PixelFormat.Format32bppArgb ? 4 : 3;
            byte* pixelPtr = inputDataScan0 + y * inputData.Stride + x * pixelByteCount;
            byte blue = *pixelPtr;
            byte green = *(pixelPtr + 1);
            byte red = *(pixelPtr + 2);
            return (red, green, blue);
        }

        private static ColorPalette GetGrayscaleColorPalette(Bitmap output)
        {
            var colorPalette = output.Palette;
            for (int i = 0; i < output.Palette.Entries.Length; i++)
            {
                colorPalette.Entries[i] = Color.FromArgb(alpha: 255, red: i, green: i, blue: i);
            }

            return colorPalette;
        }

        public static byte GetGrayscalePixel(byte red, byte green, byte blue)
        {
            // Example: (200, 100, 50) gives 59.8 + 58.7 + 5.7 = 124.2, which is stored as 124. An
            // exact .5 rounds up.
            return (byte)Math.Round((RedCoefficient * red) + (GreenCoefficient * green) + (BlueCoefficient * blue),
                MidpointRounding.AwayFromZero);
        }
    }
}
