/*
 * Saves a debug picture of a page. For each processed table it draws red row lines between the
 * first and last column and blue column lines between the first and last row. It tints each table
 * area translucent green and writes the image as "<correlationId>.tables.png" under DebugPath.
 * Calls vanish from non-DEBUG builds, and with DebugPath null the method returns at once.
 */
using System.Collections.Immutable;
using System.Drawing;
using System.IO;
using System.Linq;
using AForge.Imaging;

namespace UiPath.TorvaVio.TableProcessing
{
    internal static class TableDebug
    {
        private const string DebugPath = null;

        [System.Diagnostics.Conditional("DEBUG")]
        public static void Draw(Bitmap image, TableProcessingResult detectionResult, ImmutableArray<Rectangle> tableAreas, string correlationId)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            // Drawing happens on a 24-bit RGB clone, so the input bitmap is left untouched and
            // Graphics.FromImage gets a non-indexed pixel format.
            using (var debugBitmap = AForge.Imaging.Image.Clone(image, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(debugBitmap))
                {
                    using (var redPen = new Pen(Color.Red, 2))
                    using (var bluePen = new Pen(Color.Blue, 2))
                    {
                        foreach (var table in detectionResult.Tables)
                        {
                            var rows = table.Rows;
                            var columns = table.Columns;
                            foreach (var row in rows)
                            {
                                // FirstOrDefault and LastOrDefault give 0 for a table without
                                // columns, so the line then starts and ends at x = 0.
                                graphics.DrawLine(redPen, columns.FirstOrDefault(), row, columns.LastOrDefault(), row);
                            }

                            foreach (var col in columns)
                            {
                                graphics.DrawLine(bluePen, col, rows.FirstOrDefault(), col, rows.LastOrDefault());
                            }
                        }
                    }

                    using (var areasBrush = new SolidBrush(Color.FromArgb(35, 0, 150, 0)))
                    {
                        foreach (var item in tableAreas)
                        {
                            graphics.FillRectangle(areasBrush, item);
                        }
                    }

                    var path = GetPath(correlationId);

                    debugBitmap.Save(path);
                }
            }
        }

        private static string GetPath(string correlationId)
        {
            return Path.Combine(DebugPath, correlationId + ".tables.png");
        }
    }
}
