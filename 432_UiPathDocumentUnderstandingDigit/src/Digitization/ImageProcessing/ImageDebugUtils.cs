/*
 * DEBUG-only helpers that save a bitmap as a PNG, either brightness-stretched or with red outlines
 * around given rectangles. Calls to them vanish from builds without DEBUG.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    static class ImageDebugUtils
    {
        [Conditional("DEBUG")]
        public static void Draw(Bitmap image, string path, bool normalize = false)
        {
            if (!normalize)
            {
                image.Save(path, ImageFormat.Png);
            }
            else
            {
                // Normalizing first finds the largest R, G or B value in the whole image. It then
                // scales every channel by 255 over that maximum, so the brightest channel reaches
                // 255.
                int maxColor = int.MinValue;

                for (int i = 0; i < image.Width; ++i)
                {
                    for (int j = 0; j < image.Height; ++j)
                    {
                        Color pixel = image.GetPixel(i, j);
                        byte maxValue = new byte[] { pixel.R, pixel.G, pixel.B }.Max();
                        maxColor = maxValue > maxColor ? maxValue : maxColor;
                    }
                }

                using (var outputImage = new Bitmap(image.Width, image.Height))
                {
                    for (int i = 0; i < image.Width; ++i)
                    {
                        for (int j = 0; j < image.Height; ++j)
                        {
                            Color pixel = image.GetPixel(i, j);

                            // Example: with a maximum of 64, a channel value of 32 becomes 32 / 64
                            // * 255 = 127.5, truncated to 127. Alpha is dropped, because FromArgb
                            // with three values yields opaque colors.
                            int red = (int)(pixel.R / (float)maxColor * 255.0f);
                            int green = (int)(pixel.G / (float)maxColor * 255.0f);
                            int blue = (int)(pixel.B / (float)maxColor * 255.0f);

                            var colorResult = Color.FromArgb(red, green, blue);

                            outputImage.SetPixel(i, j, colorResult);
                        }
                    }

                    outputImage.Save(path);
                }
            }
        }

        [Conditional("DEBUG")]
        public static void DrawRectangles(Bitmap image, System.Collections.Generic.IEnumerable<Rectangle> rectangles, string path)
        {
            // Graphics.FromImage cannot draw on indexed pixel formats. Drawing therefore happens
            // on the 24bpp bitmap returned by ImageUtils.Clone, and that bitmap is what gets
            // saved.
            using (Bitmap bitmap = ImageUtils.Clone(image, PixelFormat.Format24bppRgb))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                foreach (var rectangle in rectangles)
                {
                    // The corners run bottom-left, top-left, top-right, bottom-right, and
                    // DrawPolygon closes the outline back to the first point.
                    Point[] points = new Point[]
                    {
                        new Point(rectangle.X, rectangle.Y + rectangle.Height),
                        new Point(rectangle.X, rectangle.Y),
                        new Point(rectangle.X + rectangle.Width, rectangle.Y),
                        new Point(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height)
                    };

                    graphics.DrawPolygon(new Pen(Color.Red, 3), points);
                }

                graphics.Flush();
                bitmap.Save(path, ImageFormat.Png);
            }
        }
    }
}
