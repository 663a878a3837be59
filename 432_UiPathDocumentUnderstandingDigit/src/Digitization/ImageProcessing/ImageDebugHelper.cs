/*
 * DEBUG-only helpers that write intermediate images under DebugPath. Each method first returns
 * when DebugPath is null or empty. Most then skip any file name that does not contain every entry
 * of Filter; with the empty Filter nothing is skipped. Because of [Conditional("DEBUG")], calls to
 * these methods, including their argument expressions, are dropped from builds without the DEBUG
 * symbol.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Emgu.CV;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    internal static class ImageDebugHelper
    {
        /// <summary>
        /// This is a const, so the early-return guard in every method is decided by this single
        /// value.
        /// </summary>
        public const string DebugPath = null;
        /// <summary>
        /// Each entry is a substring that a debug file name must contain to be written.
        /// </summary>
        private static string[] Filter = new string[] { };

        [Conditional("DEBUG")]
        public static void Draw(Bitmap bitmap,
                                string fileName)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            // Any over an empty Filter is false, so an empty Filter lets every name through.
            if (Filter.Any(e => !fileName.Contains(e)))
            {
                return;
            }

            var path = Path.Combine(DebugPath, fileName);
        }

        [Conditional("DEBUG")]
        public static void Draw(Mat image,
                                string fileName)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            using (var bitmap = image.ToBitmap(false))
            {
            }
        }

        [Conditional("DEBUG")]
        public static void Draw(Mat cvImage, ref int counter, string suffix, string id)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            using (var bitmap = cvImage.ToBitmap(false))
            {
            }

        }


        [Conditional("DEBUG")]
        public static void Draw(Bitmap bitmap, ref int counter, string suffix, string id)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            // Example: id "doc", counter 3 and suffix "step" give "doc.3.step.png". A null id
            // drops the dot and gives "3.step.png". The counter advances only when DebugPath is
            // set and the call is compiled in.
            var fileName = $"{id}{(id != null ? "." : string.Empty)}{counter++}.{suffix}.png";
            if (Filter.Any(e => !fileName.Contains(e)))
            {
                return;
            }

            var path = Path.Combine(DebugPath, fileName);
        }

        [Conditional("DEBUG")]
        public static void DrawRectangles(Bitmap image, System.Collections.Generic.IEnumerable<Rectangle> rectangles, string fileName)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            if (Filter.Any(e => !fileName.Contains(e)))
            {
                return;
            }

            var path = Path.Combine(DebugPath, fileName + ".png");
        }

        [Conditional("DEBUG")]
        public static void DrawRectangles(Mat image, System.Collections.Generic.IEnumerable<Rectangle> rectangles, string fileName)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            using (var bitmap = image.ToBitmap(false))
            {
            }
        }

        /// <summary>
        /// Draws the points of all blobs on separate images for debugging purposes.
        /// </summary>
        /// <param name="blobs">The blobs to be drawn</param>
        /// <param name="id">String to identify the blobs, will be used as part of the filename</param>
        [Conditional("DEBUG")]
        internal static void DebugBlobs(System.Collections.Generic.IEnumerable<ExtendedBlob> blobs, string id)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            var index = 0;
            foreach (var blob in blobs)
            {
                var fileName = Path.Combine(
                        DebugPath,
                        $"{id}.blob.{index++}.points.png");

                // Here the filter is matched against the full path, including DebugPath. A
                // mismatch returns from the whole method, so the remaining blobs are not drawn
                // either.
                if (Filter.Any(e => !fileName.Contains(e))) { return; }

                // The canvas starts at the origin and extends 100 pixels past the blob's right and
                // bottom edges, so edge points keep their image coordinates.
                var area = new Rectangle(
                        x: 0,
                        y: 0,
                        width: blob.Rectangle.Right + 100,
                        height: blob.Rectangle.Bottom + 100);
                using (var img = new Bitmap(area.Width, area.Height))
                {
                    using (var g = Graphics.FromImage(img))
                    {
                        // The white background is filled first, so only the edge points show, in
                        // red.
                        g.FillRectangle(Brushes.White, area);
                    }

                    foreach (var point in blob.EdgePoints)
                    {
                        img.SetPixel(point.X, point.Y, Color.Red);
                    }

                    img.Save(fileName);
                }
            }
        }
    }
}
