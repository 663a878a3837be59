/*
 * Debug-only image dumps, compiled out of callers unless DEBUG is defined. Draw saves an image as
 * PNG, optionally stretched so its brightest channel value becomes 255. DrawRectangles outlines
 * rectangles in red on a 24-bit copy before saving it.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.Utils;
using AForgeImaging = AForge.Imaging;
using AForgeMath = AForge.Math;

namespace UiPath.TorvaVio.ImageProcessing.DebugUtils
{
    internal static class ImageDebugUtils
    {
        [Conditional("DEBUG")]
        public static void Draw(Bitmap image, string path, bool normalize = false)
        {
            if (!normalize)
            {
                image.Save(path, ImageFormat.Png);
                return;
            }

            // The first pass finds the largest R, G or B value over all pixels; alpha is ignored.
            var maxValue = int.MinValue;

            for (var i = 0; i < image.Width; i++)
            {
                for (var j = 0; j < image.Height; j++)
                {
                    var pixel = image.GetPixel(i, j);
                    var pixelMax = new[] {pixel.R, pixel.G, pixel.B}.Max();

                    maxValue = pixelMax > maxValue ? pixelMax : maxValue;
                }
            }

            // The second pass writes scaled pixels into a new bitmap of the same size, leaving the
            // source image unmodified.
            using (var normalized = new Bitmap(image.Width, image.Height))
            {
                for (var i = 0; i < image.Width; i++)
                {
                    for (var j = 0; j < image.Height; j++)
                    {
                        var pixel = image.GetPixel(i, j);
                        // Each channel is scaled by 255 / maxValue and truncated, so with maxValue
                        // 64 a channel of 32 becomes (int)127.5 = 127. The result is opaque
                        // because FromArgb with three arguments sets alpha to 255.
                        var normalizedR = (int) (255f * ((float) pixel.R / maxValue));
                        var normalizerG = (int) (255f * ((float) pixel.G / maxValue));
                        var normalizeB = (int) (255f * ((float) pixel.B / maxValue));
                        
                        var normalizedPixel = Color.FromArgb(normalizedR, normalizerG, normalizeB);
                        
                        normalized.SetPixel(i, j, normalizedPixel);
                    }
                }

                normalized.Save(path);
            }
        }

        [Conditional("DEBUG")]
        public static void DrawRectangles(Bitmap image, IEnumerable<Rectangle> rectangles, string path)
        {
            // Drawn on a 24-bit copy since Graphics cannot draw on indexed formats; the copy is
            // saved to path.
            using (var clone = AForgeImaging.Image.Clone(image, PixelFormat.Format24bppRgb))
            using (var graphics = Graphics.FromImage(clone))
            {
                foreach (var r in rectangles)
                {
                    // Corners are listed bottom-left, top-left, top-right, bottom-right.
                    // DrawPolygon closes the shape back to the first point, giving a full outline
                    // 3 pixels wide.
                    var points = new[]
                    {
                        new Point(r.X, r.Y + r.Height),
                        new Point(r.X, r.Y),
                        new Point(r.X + r.Width, r.Y),
                        new Point(r.X + r.Width, r.Y + r.Height)
                    };

                    graphics.DrawPolygon(new Pen(Color.Red, 3), points);
                }

                // Flushes pending drawing on the clone before it is saved.
                graphics.Flush();
                clone.Save(path, ImageFormat.Png);
            }
        }
    }
}
