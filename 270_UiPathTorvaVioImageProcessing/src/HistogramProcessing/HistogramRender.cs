/*
 * Debug-only rendering of a histogram as a bar chart, written to a stream as PNG. Bar lengths are
 * scaled by 1/255 using integer division. Bars whose start point falls inside any given interval
 * are green and the others black, and a red line marks the threshold. The horizontal variant draws
 * bars upward from the bottom edge; the vertical one draws them rightward from the left edge, one
 * row per bin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Linq;
using AForgeMath = AForge.Math;
using System.Collections.Immutable;


namespace UiPath.TorvaVio.ImageProcessing.HistogramProcessing
{
    internal static class HistogramRender
    {
        [Conditional("DEBUG")]
        public static void CreateHorizontalHistogramBitmap(
            AForgeMath.Histogram histogram, 
            float threshold,
            ImmutableArray<HistogramInterval> intervals,
            Stream output
        )
        {
            var histogramLen = histogram.Values.Length;
            // Chart height is the scaled maximum plus one: a maximum of 2550 gives 11, and a bin
            // of 1275 draws from y 11 up to y 6.
            var height = histogram.Values.Max() / 255 + 1;

            var lines = histogram.Values
                .Select((v, i) => Tuple.Create(new Point(i, height), new Point(i, height - v / 255)))
                .ToList();

            // The threshold is truncated and drawn in the same scaled units as the bars, measured
            // up from the bottom.
            var r = Tuple.Create(new Point(0, height - (int) threshold), new Point(histogramLen, height - (int) threshold));

            // A default ImmutableArray is checked first because calling Any on it would throw.
            // Bins are matched by x against the inclusive limits.
            bool Highlight(Point p) => !intervals.IsDefaultOrEmpty && intervals.Any(t => p.X >= t.LowerLimit && p.X <= t.UpperLimit);

            CreateHistogramBitmap(histogramLen, height, lines, r, Highlight, output);
        }

        [Conditional("DEBUG")]
        public static void CreateVerticalHistogramBitmap(
            AForgeMath.Histogram histogram, 
            float threshold,
            ImmutableArray<HistogramInterval> intervals,
            Stream output 
        )
        {
            // The scaled maximum sets the bar extent along x; +1 keeps the bitmap at least one pixel wide.
            var height = histogram.Values.Max() / 255 + 1;
            var width = histogram.Values.Length;

            var lines = histogram.Values
                .Select((v, i) => Tuple.Create(new Point(0, i), new Point(v / 255, i)))
                .ToList();

            // Vertical red line at x = threshold running the full bitmap height, which is the bin
            // count held in width.
            var threshold1 = Tuple.Create(new Point((int) threshold, 0), new Point((int) threshold, width));

            bool Highlight(Point p) => !intervals.IsDefaultOrEmpty && intervals.Any(t => p.Y >= t.LowerLimit && p.Y <= t.UpperLimit);

            // Arguments are passed as (height, width): the scaled maximum becomes the bitmap width
            // and the bin count becomes its height.
            CreateHistogramBitmap(height, width, lines, threshold1, Highlight, output);
        }

        [Conditional("DEBUG")]
        private static void CreateHistogramBitmap(int width, int height, 
            IEnumerable<Tuple<Point, Point>> lines, Tuple<Point, Point> threshold, 
            Func<Point, bool> highlight, Stream output)
        {
            using (var bitmap = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, width, height));
                    
                    foreach (var line in lines)
                    {
                        // Only the bar's start point decides its colour.
                        var pen = highlight(line.Item1) ? new Pen(Color.Green) : new Pen(Color.Black);
                        graphics.DrawLine(pen, line.Item1, line.Item2);
                    }
                    
                    graphics.DrawLine(new Pen(Color.Red), threshold.Item1, threshold.Item2);
                    
                    // Writes at the stream's current position; the stream is left open and is not
                    // rewound.
                    bitmap.Save(output, ImageFormat.Png);
                }
            }
        }
    }
}
