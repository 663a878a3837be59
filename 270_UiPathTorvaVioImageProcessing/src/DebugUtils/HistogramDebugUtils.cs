/*
 * Debug-only drawing helpers for intensity histograms. All methods except SaveToFile carry
 * Conditional("DEBUG"), so the compiler removes calls to them unless DEBUG is defined at the call
 * site. The overloads that take a polynomial send an in-memory stream through SaveToFile, which
 * copies it to the target path. The two private builders place a helper image above or beside the
 * source image, plot a curve from the polynomial, mark relevant positions with lines and write the
 * composite to the given stream as PNG. Draw builds the same kind of side-by-side canvas and
 * overlays red row and column lines.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using UiPath.TorvaVio.Utils;
using AForgeMath = AForge.Math;

namespace UiPath.TorvaVio.ImageProcessing.DebugUtils
{
    internal static class HistogramDebugUtils
    {
        [Conditional("DEBUG")]
        public static void DrawHorizontal(
            Bitmap image, 
            AForgeMath.Histogram horizontalHistogram,
            string path
        )
        {
        }
        
        [Conditional("DEBUG")]
        public static void DrawHorizontal(
            Bitmap image, 
            AForgeMath.Histogram horizontalHistogram,
            ImmutableArray<int> relevantPoints,
            string path
        )
        {
        }

        [Conditional("DEBUG")]
        public static void DrawHorizontal(
            Bitmap image,
            AForgeMath.Histogram horizontalHistogram,
            Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints,
            string path
        )
        {
            using (var memoryStream = new MemoryStream())
            {
                // Rewinds the stream because SaveToFile copies from the current position, so the
                // copy starts at the first byte.
                memoryStream.Seek(0, SeekOrigin.Begin);

                SaveToFile(memoryStream, path);
            }
        }

        [Conditional("DEBUG")]
        public static void DrawVertical(
            Bitmap image, 
            AForgeMath.Histogram verticalHistogram,
            string path
        )
        {
        }
        
        [Conditional("DEBUG")]
        public static void DrawVertical(
            Bitmap image, 
            AForgeMath.Histogram verticalHistogram,
            ImmutableArray<int> relevantPoints,
            string path
        )
        {
        }
        
        [Conditional("DEBUG")]
        public static void DrawVertical(
            Bitmap image,
            AForgeMath.Histogram verticalHistogram,
            Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints,
            string path
        )
        {
            using (var memoryStream = new MemoryStream())
            {
                // Same rewind as the horizontal overload, needed before the stream is copied to
                // path.
                memoryStream.Seek(0, SeekOrigin.Begin);

                SaveToFile(memoryStream, path);
            }
        }

        [Conditional("DEBUG")]
        public static void Draw(
            Bitmap image,
            AForgeMath.Histogram horizontalHistogram,
            AForgeMath.Histogram verticalHistogram,
            ImmutableArray<int> rows,
            ImmutableArray<int> columns,
            string path
        )
        {
            using (var inputMemoryStream = new MemoryStream())
            {
                using (var deltaMemoryStream = new MemoryStream())
                {
                    using (var inputImage = new Bitmap(inputMemoryStream))
                    {
                        using (var helperImage = new Bitmap(deltaMemoryStream))
                        {
                            // The canvas takes its width from the helper image and its height from
                            // the input image. The input is right-aligned at deltaX = width -
                            // inputImage.Width, so a 300-pixel helper and a 200-pixel input give
                            // deltaX 100.
                            var width = helperImage.Width;
                            var height = inputImage.Height;

                            using (var deltaImage = new Bitmap(width, height))
                            using (var g = Graphics.FromImage(deltaImage))
                            {
                                var deltaX = width - inputImage.Width;

                                g.DrawImage(helperImage, new Point(0, 0));
                                g.DrawImage(inputImage, new Point(deltaX, 0));

                                // Each row is a y coordinate, drawn as a 4-pixel red line across
                                // the whole canvas width.
                                foreach(var y in rows)
                                {
                                    g.DrawLine(new Pen(Color.Red, 4f), 0, y, width, y);
                                }

                                // Column positions are relative to the input image, so they are
                                // shifted by deltaX to land on it and not on the helper area.
                                foreach (var x in columns)
                                {
                                    g.DrawLine(new Pen(Color.Red, 4f), deltaX + x, 0, deltaX + x, height);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a canvas as wide as the image and as tall as the image plus deltaImage, with the
        /// image on top and deltaImage below, then writes it to output as PNG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void GetImageWithHorizontalHistogram(
            Bitmap image,
            AForgeMath.Histogram horizontalHistogram,
            float horizontalThreshold,
            Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints,
            Stream output 
        )
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var deltaImage = new Bitmap(memoryStream))
                {
                    var width = image.Width;
                    var height = deltaImage.Height + image.Height;

                    using (var bitmap = new Bitmap(width, height))
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        g.FillRectangle(Brushes.White, 0, 0, width, height);

                        g.DrawImage(image, 0, 0, image.Width, image.Height);
                        g.DrawImage(deltaImage, new Point(0, image.Height));

                        // Black separator between the source image and the plot area below it.
                        g.DrawLine(new Pen(Color.Black), 0, image.Height, width, image.Height);

                        for (var i = 0; i < horizontalHistogram.Values.Length; i++)
                        {
                            // The polynomial value is taken as height above the bottom edge, so y
                            // = 10 lands at bitmap.Height - 10. Each point is a 1x1 green
                            // rectangle at column i.
                            var y = (float) polynomial(i);
                            
                            // The canvas width equals image.Width, so deltaX is 0 here and plot
                            // columns map one to one onto image columns.
                            var deltaX = bitmap.Width - image.Width;
                            g.DrawRectangle(new Pen(Brushes.Green), deltaX + i, bitmap.Height - y, 1, 1);
                        }

                        foreach (var i in relevantPoints)
                        {
                            var deltaX = bitmap.Width - image.Width;
                            // Each relevant point becomes a vertical line spanning the full
                            // canvas, through both the image and the plot.
                            g.DrawLine(new Pen(Brushes.DarkSlateBlue), deltaX + i, height, deltaX + i, 0f);
                        }

                        bitmap.Save(output, ImageFormat.Png);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the horizontal builder on the other axis: deltaImage sits on the left, the image
        /// to its right, and the canvas height is the image height.
        /// </summary>
        [Conditional("DEBUG")]
        private static void GetImageWithVerticalHistogram(
            Bitmap image,
            AForgeMath.Histogram verticalHistogram,
            float verticalThreshold,
            Func<double, double> polynomial,
            ImmutableArray<int> relevantPoints,
            Stream output
        )
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var deltaImage = new Bitmap(memoryStream))
                {
                    var width = deltaImage.Width + image.Width;
                    var height = image.Height;

                    using (var bitmap = new Bitmap(width, height))
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        g.FillRectangle(Brushes.White, 0, 0, width, height);

                        g.DrawImage(deltaImage, new Point(0, 0));
                        g.DrawImage(image, new Rectangle(deltaImage.Width, 0, image.Width, image.Height));

                        // Vertical black separator at the boundary between deltaImage and the
                        // image.
                        g.DrawLine(new Pen(Color.Black), deltaImage.Width, 0, deltaImage.Width, height);

                        for (var i = 0; i < verticalHistogram.Values.Length; i++)
                        {
                            // Here the polynomial gives the x coordinate for histogram row i,
                            // measured from the left edge, so the curve falls over the deltaImage
                            // area.
                            var x = (float) polynomial(i);
                            
                            g.DrawRectangle(new Pen(Brushes.Green), x, i, 1, 1);
                        }

                        // Half-transparent red (alpha 127) keeps the image visible under the
                        // lines. Each relevant point is a row drawn across the full canvas width.
                        using (var pen = new SolidBrush(Color.FromArgb(127, 255, 0, 0)))
                        {
                            foreach (var i in relevantPoints)
                            {
                                g.DrawLine(new Pen(pen), 0f, i, width, i);
                            }
                        }

                        bitmap.Save(output, ImageFormat.Png);
                    }
                }
            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end. OpenOrCreate opens an existing
        /// file at its start without truncating it, and FileShare.None stops other handles from
        /// opening the file while it is written.
        /// </summary>
        private static void SaveToFile(Stream stream, string pathToFile)
        {
            using (var fileStream = File.Open(pathToFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                stream.CopyTo(fileStream);
            }
        }
    }
}
