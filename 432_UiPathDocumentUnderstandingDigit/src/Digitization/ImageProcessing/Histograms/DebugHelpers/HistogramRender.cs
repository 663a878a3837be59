/*
 * Turns a Histogram into a bar-chart PNG written to a stream. Each bin becomes a line whose length
 * is its value divided by 255, a red line marks the threshold, and bins inside any given interval
 * are drawn green instead of black. The horizontal variant draws upward bars along x, the vertical
 * variant draws bars from the left edge along y. Both build their line list and highlight test,
 * then share CreateHistogramBitmap for the drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms.DebugHelpers
{
    internal static class HistogramRender
    {
        [Conditional("DEBUG")]
        public static void CreateHorizontalHistogramBitmap(Histogram histogram, float threshold,
            ImmutableArray<HistogramInterval> intervals, Stream output)
        {
            var width = histogram.Values.Length;
            // One pixel of bar per 255 units, using integer division: a maximum of 2550 gives a
            // height of 11. An empty Values array makes Max throw.
            int height = histogram.Values.Max() / 255 + 1;

            // Each bar runs from the bottom row (y = height) up by v / 255 pixels, at x equal to
            // the bin index.
            var lines = histogram.Values
                .Select((v, i) => Tuple.Create(new Point(i, height), new Point(i, height - v / 255)))
                .ToList();

            // Horizontal red line at threshold pixels above the bottom, spanning every bin; the
            // threshold is truncated to int.
            var themeshold = Tuple.Create(new Point(0, height - (int)threshold),
                new Point(histogram.Values.Length, height - (int)threshold));

            bool Highlight(Point p)
            {
                // Default or empty interval arrays mean nothing is highlighted, and
                // IsDefaultOrEmpty also avoids enumerating a default ImmutableArray, which would
                // throw.
                if (intervals.IsDefaultOrEmpty)
                    return false;

                // Limits are inclusive, so a bin equal to LowerLimit or UpperLimit is highlighted.
                return intervals.Any(t => p.X >= t.LowerLimit && p.X <= t.UpperLimit);
            }

            CreateHistogramBitmap(width, height, lines, themeshold, Highlight, output);
        }

        [Conditional("DEBUG")]
        public static void CreateVerticalHistogramBitmap(Histogram histogram, float threshold,
            ImmutableArray<HistogramInterval> intervals, Stream output)
        {
            var maxValue = histogram.Values.Max() / 255;
            var width = histogram.Values.Length;
            var height = maxValue + 1;

            // Here the bars are horizontal: bin i is row i, drawn from x 0 to v / 255.
            var lines = histogram.Values
                .Select((v, i) => Tuple.Create(new Point(0, i), new Point(v / 255, i)))
                .ToList();

            var themeshold = Tuple.Create(new Point((int)threshold, 0),
                new Point((int)threshold, histogram.Values.Length));

            bool Highlight(Point p)
            {
                if (intervals.IsDefaultOrEmpty)
                    return false;

                // Tests the row coordinate, since bins run along y in this layout.
                return intervals.Any(t => p.Y >= t.LowerLimit && p.Y <= t.UpperLimit);
            }

            // The bitmap is maxValue + 1 pixels wide and one row per bin tall, so the local height
            // goes in as the width and the bin count as the height.
            CreateHistogramBitmap(height, width, lines, themeshold, Highlight, output);
        }

        [Conditional("DEBUG")]
        private static void CreateHistogramBitmap(int width, int height,
            IEnumerable<Tuple<Point, Point>> lines, Tuple<Point, Point> threshold,
            Func<Point, bool> highlight, Stream output)
        {
            using (Bitmap b = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.FillRectangle(Brushes.White, new Rectangle(0, 0, width, height));
                    foreach (var line in lines)
                    {
                        // The colour is chosen from each line's start point, which carries the bin
                        // index in x or y.
                        var pen = highlight(line.Item1) ? new Pen(Color.Green) : new Pen(Color.Black);
                        g.DrawLine(pen, line.Item1, line.Item2);
                    }

                    g.DrawLine(new Pen(Color.Red), threshold.Item1, threshold.Item2);

                    // PNG data is written at the stream's current position, and the stream is not
                    // rewound here.
                    b.Save(output, ImageFormat.Png);
                }
            }
        }
    }
}
