// Stand-in for the AForge.NET imaging library: skew detection of text documents.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Imaging
{
    public class DocumentSkewChecker
    {
        private const double MaxSkewToDetect = 30;

        /// <summary>
        /// Angle in degrees, counter-clockwise, of the text lines: the angle whose row projection of
        /// dark pixels has the greatest variance. An image with no dark pixels gives 0.
        /// </summary>
        public double GetSkewAngle(Bitmap image)
        {
            var p = Pixels.Read(image);
            var points = new List<Point>();
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                    if (p.Gray(x, y) < 128) points.Add(new Point(x, y));
            if (points.Count == 0) return 0;

            double best = 0, bestScore = double.MinValue;
            for (var a = -MaxSkewToDetect; a <= MaxSkewToDetect + 1e-9; a += 0.5)
            {
                var rad = a * System.Math.PI / 180;
                double sin = System.Math.Sin(rad), cos = System.Math.Cos(rad);
                var rows = new Dictionary<int, int>();
                foreach (var pt in points)
                {
                    var r = (int)System.Math.Round(pt.Y * cos - pt.X * sin);
                    rows.TryGetValue(r, out var n);
                    rows[r] = n + 1;
                }
                double score = 0;
                foreach (var n in rows.Values) score += (double)n * n;
                if (score > bestScore + 1e-9 || (System.Math.Abs(score - bestScore) <= 1e-9 && System.Math.Abs(a) < System.Math.Abs(best)))
                {
                    bestScore = score;
                    best = a;
                }
            }
            // best is measured clockwise on the screen (y grows downwards).
            return -best;
        }
    }
}
