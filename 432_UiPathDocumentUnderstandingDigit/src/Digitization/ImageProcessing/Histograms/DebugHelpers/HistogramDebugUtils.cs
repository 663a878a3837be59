/*
 * Draws debug pictures that put a source bitmap next to a histogram image, a fitted curve and
 * marker lines. The polynomial overloads of DrawHorizontal and DrawVertical compose the picture
 * into a MemoryStream through GetImageWithHorizontalHistogram or GetImageWithVerticalHistogram,
 * rewind it and pass it to SaveToFile. Draw lays a vertical and a horizontal histogram bitmap side
 * by side and draws red row and column lines over them. Every drawing method carries
 * Conditional("DEBUG"), so calls to them vanish from code built without that symbol.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms.DebugHelpers
{
    internal static class HistogramDebugUtils
    {
        [Conditional("DEBUG")]
        public static void DrawHorizontal(Bitmap image, Histogram horizontalHistogram, string path)
        {
        }

        [Conditional("DEBUG")]
        public static void DrawHorizontal(Bitmap image,
            Histogram horizontalHistogram,
            ImmutableArray<int> relevantPoints,
            string path)
        {
        }

        [Conditional("DEBUG")]
        public static void DrawHorizontal(Bitmap image,
            Histogram horizontalHistogram,
            Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints,
            string path)
        {
            using (MemoryStream histogram = new MemoryStream())
            {
                // The threshold argument is 2% of the image height, for example 20 for a
                // 1000-pixel-tall image, and the composed PNG is written into the memory stream.
                GetImageWithHorizontalHistogram(image, horizontalHistogram, image.Height * 0.02f,
                    polynomial, relevantPoints, histogram);
                // Saving leaves the stream positioned at its end and SaveToFile copies from the
                // current position, so without this rewind nothing would be copied.
                histogram.Seek(0, SeekOrigin.Begin);
                SaveToFile(histogram, path);
            }
        }

        [Conditional("DEBUG")]
        public static void DrawVertical(Bitmap image, Histogram verticalHistogram, string path)
        {
        }

        [Conditional("DEBUG")]
        public static void DrawVertical(Bitmap image, Histogram verticalHistogram, ImmutableArray<int> relevantPoints, string path)
        {
        }

        [Conditional("DEBUG")]
        public static void DrawVertical(Bitmap image,
            Histogram verticalHistogram,
            Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints,
            string path)
        {
            using (MemoryStream histogram = new MemoryStream())
            {
                // Here the threshold is 2% of the image width instead, for example 16 for an
                // 800-pixel-wide image.
                GetImageWithVerticalHistogram(image, verticalHistogram, image.Width * 0.02f,
                    polynomial, relevantPoints, histogram);
                histogram.Seek(0, SeekOrigin.Begin);
                SaveToFile(histogram, path);
            }
        }

        [Conditional("DEBUG")]
        public static void Draw(Bitmap image,
            Histogram horizontalHistogram,
            Histogram verticalHistogram,
            ImmutableArray<int> rows,
            ImmutableArray<int> columns,
            string path)
        {
            using (MemoryStream horizontalStream = new MemoryStream())
            using (MemoryStream verticalSteram = new MemoryStream())
            {
                using (Bitmap horizontalHistogramBitmap = new Bitmap(horizontalStream))
                using (Bitmap verticalHistogramBitmap = new Bitmap(verticalSteram))
                {
                    // The result takes its width from the vertical histogram bitmap and its height
                    // from the horizontal one; parts of either bitmap beyond those bounds are
                    // clipped.
                    int finalWidth = verticalHistogramBitmap.Width;
                    int finalHeight = horizontalHistogramBitmap.Height;
                    using (Bitmap result = new Bitmap(finalWidth, finalHeight))
                    {
                        using (Graphics graphics = Graphics.FromImage(result))
                        {
                            // Right-aligns the horizontal histogram bitmap: with a 1200-pixel
                            // result and a 1000-pixel-wide horizontal bitmap it starts at x 200,
                            // and column 50 is then drawn at x 250.
                            int verticalX = finalWidth - horizontalHistogramBitmap.Width;
                            graphics.DrawImage(verticalHistogramBitmap, new Point(0, 0));
                            graphics.DrawImage(horizontalHistogramBitmap, new Point(verticalX, 0));
                            // Row positions are used as y values directly and span the full width,
                            // since both bitmaps start at y 0.
                            foreach (var row in rows)
                                graphics.DrawLine(new Pen(Color.Red, 4), 0, row, finalWidth, row);

                            // Column positions are relative to the horizontal bitmap, hence the
                            // verticalX offset.
                            foreach (var column in columns)
                                graphics.DrawLine(new Pen(Color.Red, 4), verticalX + column, 0, verticalX + column, finalHeight);
                        }
                    }
                }
            }
        }

        [Conditional("DEBUG")]
        private static void GetImageWithHorizontalHistogram(System.Drawing.Bitmap image, Histogram horizontalHistogram,
            float horizontalThreshold, Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints, Stream output)
        {
            using (MemoryStream horizontalHistogramStream = new MemoryStream())
            {
                using (Bitmap histogram = new Bitmap(horizontalHistogramStream))
                {
                    // The source image goes on top and the histogram bitmap under it, so the
                    // result is as wide as the image and as tall as both together.
                    int finalWidth = image.Width;
                    int finalHeight = histogram.Height + image.Height;
                    using (Bitmap result = new Bitmap(finalWidth, finalHeight))
                    {
                        using (Graphics graphics = Graphics.FromImage(result))
                        {
                            // White background first, because a new Bitmap starts fully
                            // transparent and any area the two images leave uncovered would stay
                            // so.
                            graphics.FillRectangle(Brushes.White, 0, 0, finalWidth, finalHeight);
                            graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                            graphics.DrawImage(histogram, new Point(0, image.Height));
                            // Black separator along the seam between image and histogram.
                            graphics.DrawLine(new Pen(Color.Black), 0, image.Height, finalWidth, image.Height);
                            for (int x = 0; x < horizontalHistogram.Values.Length; x++)
                            {
                                // One green dot per histogram bin; the curve value is a height
                                // measured up from the bottom edge, so polynomial(x) = 10 on a
                                // 500-pixel-tall result lands at y 490.
                                float y = (float)polynomial(x);
                                // This is 0 because the result is exactly as wide as the image, so
                                // x maps straight onto image columns.
                                int xIm = result.Width - image.Width;
                                graphics.DrawRectangle(new Pen(Brushes.Green), xIm + x, result.Height - y, 1, 1);
                            }

                            // Each relevant point becomes a full-height vertical line at that
                            // column, crossing both image and histogram.
                            foreach (var point in relevantPoints)
                            {
                                var xIm = result.Width - image.Width;
                                graphics.DrawLine(new Pen(Brushes.DarkSlateBlue), xIm + point, finalHeight, xIm + point, 0);
                            }

                            // PNG data goes into the caller's stream, which the caller has to
                            // rewind before reading.
                            result.Save(output, ImageFormat.Png);
                        }
                    }
                }
            }
        }

        [Conditional("DEBUG")]
        private static void GetImageWithVerticalHistogram(System.Drawing.Bitmap image, Histogram verticalHistogram,
            float verticalThreshold, Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints, Stream output)
        {
            using (MemoryStream verticalHistogramStream = new MemoryStream())
            {
                using (Bitmap histogram = new Bitmap(verticalHistogramStream))
                {
                    // The histogram bitmap goes on the left and the image to its right, so the
                    // result is as wide as both together and as tall as the image.
                    int finalWidth = histogram.Width + image.Width;
                    int finalHeight = image.Height;
                    using (Bitmap result = new Bitmap(finalWidth, finalHeight))
                    {
                        using (Graphics graphics = Graphics.FromImage(result))
                        {
                            graphics.FillRectangle(Brushes.White, 0, 0, finalWidth, finalHeight);
                            graphics.DrawImage(histogram, new Point(0, 0));
                            // The destination rectangle keeps the image at its own size, shifted
                            // right by the histogram width.
                            graphics.DrawImage(image, new Rectangle(histogram.Width, 0, image.Width, image.Height));
                            // Black separator along the seam between histogram and image.
                            graphics.DrawLine(new Pen(Color.Black), histogram.Width, 0, histogram.Width, finalHeight);
                            for (int y = 0; y < verticalHistogram.Values.Length; y++)
                            {
                                // Here the curve value is an x distance from the left edge for row
                                // y, so polynomial(40) = 12 puts a dot at (12, 40).
                                var x = (float)polynomial(y);
                                graphics.DrawRectangle(new Pen(Brushes.Green), x, y, 1, 1);
                            }

                            // Alpha 127 makes the red row markers half transparent so the image
                            // beneath stays visible; the brush is disposed after the loop.
                            using (SolidBrush brush = new SolidBrush(Color.FromArgb(127, Color.Red)))
                            {
                                foreach (var point in relevantPoints)
                                {
                                    // Each relevant point is a row index and is drawn as a
                                    // horizontal line across both histogram and image.
                                    graphics.DrawLine(new Pen(brush), 0, point, finalWidth, point);
                                }
                            }                          

                            result.Save(output, ImageFormat.Png);
                        }
                    }
                }
            }
        }

        private static void SaveToFile(Stream stream, string pathToFile)
        {
            // Copies from the source stream's current position; FileShare.None keeps other openers
            // out until the copy finishes.
            using (Stream file = File.Open(pathToFile, FileMode.OpenOrCreate, FileAccess.Write,
                FileShare.None))
            {
                stream.CopyTo(file);
            }
        }
    }
}
