// Stand-in for the Emgu CV wrapper of OpenCV: the image operations the parts call, written in managed code
// after OpenCV's documented behaviour (8-connected components with their stats row per label, outer contours
// by border following, bicubic affine warps, 3x3 morphology).
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        private static readonly Point[] Directions =
        {
            new Point(1, 0), new Point(1, 1), new Point(0, 1), new Point(-1, 1),
            new Point(-1, 0), new Point(-1, -1), new Point(0, -1), new Point(1, -1)
        };

        public static void BitwiseNot(IInputArray src, IOutputArray dst, IInputArray mask = null)
        {
            var source = (Mat)src;
            var target = (Mat)dst;
            target.Create(source.Rows, source.Cols, source.Depth, source.NumberOfChannels);
            var rowBytes = source.Cols * source.ElementSize;
            unsafe
            {
                for (var y = 0; y < source.Rows; y++)
                {
                    byte* s = source.BytePtr(y), t = target.BytePtr(y);
                    for (var i = 0; i < rowBytes; i++) t[i] = (byte)~s[i];
                }
            }
        }

        public static void Erode(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations,
            BorderType borderType, MCvScalar borderValue) =>
            Morphology(src, dst, iterations, borderValue, Math.Min);

        public static void Dilate(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations,
            BorderType borderType, MCvScalar borderValue) =>
            Morphology(src, dst, iterations, borderValue, Math.Max);

        /// <summary>3x3 rectangular element, pixels outside the image take the border value.</summary>
        private static void Morphology(IInputArray src, IOutputArray dst, int iterations, MCvScalar borderValue,
            Func<double, double, double> pick)
        {
            var source = (Mat)src;
            var target = (Mat)dst;
            var current = source.Clone();
            try
            {
                for (var n = 0; n < iterations; n++)
                {
                    using (var next = current.Clone())
                    {
                        for (var y = 0; y < current.Rows; y++)
                        for (var x = 0; x < current.Cols; x++)
                        for (var c = 0; c < current.NumberOfChannels; c++)
                        {
                            var value = current.Get(y, x, c);
                            for (var dy = -1; dy <= 1; dy++)
                            for (var dx = -1; dx <= 1; dx++)
                            {
                                int yy = y + dy, xx = x + dx;
                                var neighbour = yy < 0 || xx < 0 || yy >= current.Rows || xx >= current.Cols
                                    ? borderValue[c]
                                    : current.Get(yy, xx, c);
                                value = pick(value, neighbour);
                            }
                            next.Set(y, x, c, value);
                        }
                        next.CopyRowsTo(current);
                    }
                }
                target.Create(source.Rows, source.Cols, source.Depth, source.NumberOfChannels);
                current.CopyRowsTo(target);
            }
            finally
            {
                current.Dispose();
            }
        }

        /// <summary>Channel 0 is read as red, 1 as green and 2 as blue.</summary>
        public static void CvtColor(IInputArray src, IOutputArray dst, ColorConversion code, int dstCn = 0)
        {
            var source = (Mat)src;
            var target = (Mat)dst;
            using (var result = new Mat(source.Rows, source.Cols, DepthType.Cv8U, 1))
            {
                for (var y = 0; y < source.Rows; y++)
                for (var x = 0; x < source.Cols; x++)
                {
                    var value = source.NumberOfChannels == 1
                        ? source.Get(y, x, 0)
                        : 0.299 * source.Get(y, x, 0) + 0.587 * source.Get(y, x, 1) + 0.114 * source.Get(y, x, 2);
                    result.Set(y, x, 0, value);
                }
                target.Create(source.Rows, source.Cols, DepthType.Cv8U, 1);
                result.CopyRowsTo(target);
            }
        }

        public static double Threshold(IInputArray src, IOutputArray dst, double threshold, double maxValue, ThresholdType thresholdType)
        {
            var source = (Mat)src;
            var target = (Mat)dst;
            using (var result = new Mat(source.Rows, source.Cols, source.Depth, source.NumberOfChannels))
            {
                for (var y = 0; y < source.Rows; y++)
                for (var x = 0; x < source.Cols; x++)
                for (var c = 0; c < source.NumberOfChannels; c++)
                    result.Set(y, x, c, source.Get(y, x, c) > threshold ? maxValue : 0);
                target.Create(source.Rows, source.Cols, source.Depth, source.NumberOfChannels);
                result.CopyRowsTo(target);
            }
            return threshold;
        }

        /// <summary>Positive angles (degrees) turn counter-clockwise around the center.</summary>
        public static void GetRotationMatrix2D(PointF center, double angle, double scale, IOutputArray mapMatrix)
        {
            var radians = angle * Math.PI / 180;
            double alpha = scale * Math.Cos(radians), beta = scale * Math.Sin(radians);
            var matrix = (Mat)mapMatrix;
            matrix.Create(2, 3, DepthType.Cv64F, 1);
            matrix.Set(0, 0, 0, alpha);
            matrix.Set(0, 1, 0, beta);
            matrix.Set(0, 2, 0, (1 - alpha) * center.X - beta * center.Y);
            matrix.Set(1, 0, 0, -beta);
            matrix.Set(1, 1, 0, alpha);
            matrix.Set(1, 2, 0, beta * center.X + (1 - alpha) * center.Y);
        }

        public static void WarpAffine(IInputArray src, IOutputArray dst, IInputArray mapMatrix, Size dsize,
            Inter interpMethod = Inter.Linear, Warp warpMethod = Warp.Default, BorderType borderMode = BorderType.Constant,
            MCvScalar borderValue = default)
        {
            var source = ((Mat)src).Clone();
            var target = (Mat)dst;
            var m = (Mat)mapMatrix;
            double a = m.Get(0, 0, 0), b = m.Get(0, 1, 0), c = m.Get(0, 2, 0);
            double d = m.Get(1, 0, 0), e = m.Get(1, 1, 0), f = m.Get(1, 2, 0);
            var det = a * e - b * d;
            det = det != 0 ? 1.0 / det : 0;
            double ia = e * det, ib = -b * det, id = -d * det, ie = a * det;
            double ic = -ia * c - ib * f, @if = -id * c - ie * f;
            try
            {
                target.Create(dsize.Height, dsize.Width, source.Depth, source.NumberOfChannels);
                for (var y = 0; y < dsize.Height; y++)
                for (var x = 0; x < dsize.Width; x++)
                {
                    double sx = ia * x + ib * y + ic, sy = id * x + ie * y + @if;
                    for (var ch = 0; ch < source.NumberOfChannels; ch++)
                    {
                        target.Set(y, x, ch, interpMethod == Inter.Cubic
                            ? Bicubic(source, sx, sy, ch, borderValue[ch])
                            : Sample(source, (int)Math.Round(sx), (int)Math.Round(sy), ch, borderValue[ch]));
                    }
                }
            }
            finally
            {
                source.Dispose();
            }
        }

        private static double Sample(Mat mat, int x, int y, int channel, double border) =>
            x < 0 || y < 0 || x >= mat.Cols || y >= mat.Rows ? border : mat.Get(y, x, channel);

        private static double Bicubic(Mat mat, double x, double y, int channel, double border)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            double fx = x - x0, fy = y - y0, sum = 0;
            for (var j = -1; j <= 2; j++)
            {
                var wy = CubicWeight(j - fy);
                for (var i = -1; i <= 2; i++)
                {
                    sum += wy * CubicWeight(i - fx) * Sample(mat, x0 + i, y0 + j, channel, border);
                }
            }
            return sum;
        }

        private static double CubicWeight(double t)
        {
            const double A = -0.75;
            t = Math.Abs(t);
            if (t <= 1) return ((A + 2) * t - (A + 3)) * t * t + 1;
            if (t < 2) return ((A * t - 5 * A) * t + 8 * A) * t - 4 * A;
            return 0;
        }

        /// <summary>
        /// Labels non-zero pixels by connected component (label 0 is the background, the others in the order their
        /// first pixel is met row by row); stats get one row per label: left, top, width, height, area.
        /// </summary>
        public static int ConnectedComponentsWithStats(IInputArray image, IOutputArray labels, IOutputArray stats,
            IOutputArray centroids, LineType connectivity = LineType.EightConnected, DepthType labelType = DepthType.Cv32S)
        {
            var source = (Mat)image;
            var labelMat = (Mat)labels;
            int rows = source.Rows, cols = source.Cols;
            var label = LabelComponents(source, connectivity == LineType.FourConnected ? 4 : 8, out var count);
            labelMat.Create(rows, cols, labelType, 1);
            var boxes = new int[count, 5];
            var sums = new double[count, 2];
            for (var l = 0; l < count; l++)
            {
                boxes[l, 0] = cols; boxes[l, 1] = rows; boxes[l, 2] = -1; boxes[l, 3] = -1;
            }
            for (var y = 0; y < rows; y++)
            for (var x = 0; x < cols; x++)
            {
                var l = label[y * cols + x];
                labelMat.Set(y, x, 0, l);
                boxes[l, 0] = Math.Min(boxes[l, 0], x);
                boxes[l, 1] = Math.Min(boxes[l, 1], y);
                boxes[l, 2] = Math.Max(boxes[l, 2], x);
                boxes[l, 3] = Math.Max(boxes[l, 3], y);
                boxes[l, 4]++;
                sums[l, 0] += x;
                sums[l, 1] += y;
            }
            var statsMat = (Mat)stats;
            var centroidMat = (Mat)centroids;
            statsMat.Create(count, 5, DepthType.Cv32S, 1);
            centroidMat.Create(count, 2, DepthType.Cv64F, 1);
            for (var l = 0; l < count; l++)
            {
                var empty = boxes[l, 4] == 0;
                statsMat.Set(l, 0, 0, empty ? 0 : boxes[l, 0]);
                statsMat.Set(l, 1, 0, empty ? 0 : boxes[l, 1]);
                statsMat.Set(l, 2, 0, empty ? 0 : boxes[l, 2] - boxes[l, 0] + 1);
                statsMat.Set(l, 3, 0, empty ? 0 : boxes[l, 3] - boxes[l, 1] + 1);
                statsMat.Set(l, 4, 0, boxes[l, 4]);
                centroidMat.Set(l, 0, 0, empty ? 0 : sums[l, 0] / boxes[l, 4]);
                centroidMat.Set(l, 1, 0, empty ? 0 : sums[l, 1] / boxes[l, 4]);
            }
            return count;
        }

        private static int[] LabelComponents(Mat source, int connectivity, out int count)
        {
            int rows = source.Rows, cols = source.Cols;
            var label = new int[rows * cols];
            count = 1;
            var queue = new Queue<int>();
            for (var start = 0; start < label.Length; start++)
            {
                if (label[start] != 0 || source.Get(start / cols, start % cols, 0) == 0) continue;
                label[start] = count;
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    var p = queue.Dequeue();
                    int py = p / cols, px = p % cols;
                    for (var k = 0; k < 8; k++)
                    {
                        if (connectivity == 4 && k % 2 == 1) continue;
                        int x = px + Directions[k].X, y = py + Directions[k].Y;
                        if (x < 0 || y < 0 || x >= cols || y >= rows) continue;
                        var q = y * cols + x;
                        if (label[q] != 0 || source.Get(y, x, 0) == 0) continue;
                        label[q] = count;
                        queue.Enqueue(q);
                    }
                }
                count++;
            }
            return label;
        }

        /// <summary>
        /// Outer borders (every border pixel) of the 8-connected non-zero components that are not inside a hole of
        /// another component; like OpenCV, the last component met comes first.
        /// </summary>
        public static void FindContours(IInputOutputArray image, IOutputArray contours, IOutputArray hierarchy,
            RetrType mode, ChainApproxMethod method, Point offset = default)
        {
            var source = (Mat)image;
            int rows = source.Rows, cols = source.Cols;
            var label = LabelComponents(source, 8, out var count);
            var outside = new bool[rows * cols];
            var queue = new Queue<int>();
            for (var y = 0; y < rows; y++)
            for (var x = 0; x < cols; x++)
            {
                if ((x == 0 || y == 0 || x == cols - 1 || y == rows - 1) && label[y * cols + x] == 0 && !outside[y * cols + x])
                {
                    outside[y * cols + x] = true;
                    queue.Enqueue(y * cols + x);
                }
            }
            while (queue.Count > 0)
            {
                var p = queue.Dequeue();
                int py = p / cols, px = p % cols;
                for (var k = 0; k < 8; k += 2)
                {
                    int x = px + Directions[k].X, y = py + Directions[k].Y;
                    if (x < 0 || y < 0 || x >= cols || y >= rows) continue;
                    var q = y * cols + x;
                    if (outside[q] || label[q] != 0) continue;
                    outside[q] = true;
                    queue.Enqueue(q);
                }
            }
            var seen = new bool[count];
            var found = new List<VectorOfPoint>();
            for (var y = 0; y < rows; y++)
            for (var x = 0; x < cols; x++)
            {
                var l = label[y * cols + x];
                if (l == 0 || seen[l]) continue;
                seen[l] = true;
                // The first pixel met has background above it: outer unless that background is a hole.
                var external = y == 0 || outside[(y - 1) * cols + x];
                if (external)
                {
                    found.Add(new VectorOfPoint(TraceBorder(label, cols, rows, x, y, offset)));
                }
            }
            found.Reverse();
            var target = (VectorOfVectorOfPoint)contours;
            target.Vectors.Clear();
            target.Vectors.AddRange(found);
            var links = (Mat)hierarchy;
            links.Create(1, Math.Max(1, found.Count), DepthType.Cv32S, 4);
            for (var i = 0; i < found.Count; i++)
            {
                links.Set(0, i, 0, i + 1 < found.Count ? i + 1 : -1);
                links.Set(0, i, 1, i - 1);
                links.Set(0, i, 2, -1);
                links.Set(0, i, 3, -1);
            }
        }

        private static Point[] TraceBorder(int[] label, int cols, int rows, int startX, int startY, Point offset)
        {
            var id = label[startY * cols + startX];
            bool Inside(int px, int py) => px >= 0 && py >= 0 && px < cols && py < rows && label[py * cols + px] == id;
            var points = new List<Point> { new Point(startX + offset.X, startY + offset.Y) };
            var current = new Point(startX, startY);
            var back = 4;
            Point? second = null;
            for (var guard = 0; guard < 4 * cols * rows + 8; guard++)
            {
                var moved = false;
                for (var k = 1; k <= 8; k++)
                {
                    var dir = (back + k) % 8;
                    var next = new Point(current.X + Directions[dir].X, current.Y + Directions[dir].Y);
                    if (!Inside(next.X, next.Y)) continue;
                    if (current.X == startX && current.Y == startY && second.HasValue && next == second.Value)
                    {
                        return points.ToArray();
                    }
                    if (!second.HasValue) second = next;
                    var previous = (dir + 7) % 8;
                    var backPoint = new Point(current.X + Directions[previous].X, current.Y + Directions[previous].Y);
                    back = DirectionOf(backPoint.X - next.X, backPoint.Y - next.Y);
                    current = next;
                    if (!(current.X == startX && current.Y == startY))
                    {
                        points.Add(new Point(current.X + offset.X, current.Y + offset.Y));
                    }
                    moved = true;
                    break;
                }
                if (!moved) break;
            }
            return points.ToArray();
        }

        private static int DirectionOf(int dx, int dy)
        {
            for (var k = 0; k < 8; k++)
            {
                if (Directions[k].X == dx && Directions[k].Y == dy) return k;
            }
            return 4;
        }

        public static double ArcLength(IInputArray curve, bool isClosed)
        {
            var points = ((VectorOfPoint)curve).Points;
            double length = 0;
            for (var i = 1; i < points.Count; i++) length += Distance(points[i - 1], points[i]);
            if (isClosed && points.Count > 1) length += Distance(points[points.Count - 1], points[0]);
            return length;
        }

        /// <summary>Douglas-Peucker; a closed curve is first split at the point farthest from its first point.</summary>
        public static void ApproxPolyDP(IInputArray curve, IOutputArray approxCurve, double epsilon, bool closed)
        {
            var points = ((VectorOfPoint)curve).Points;
            var result = ((VectorOfPoint)approxCurve).Points;
            result.Clear();
            if (points.Count < 3)
            {
                result.AddRange(points);
                return;
            }
            if (!closed)
            {
                result.Add(points[0]);
                Simplify(points, 0, points.Count - 1, epsilon, result);
                return;
            }
            var far = 0;
            for (var i = 1; i < points.Count; i++)
            {
                if (Distance(points[0], points[i]) > Distance(points[0], points[far])) far = i;
            }
            var ring = new List<Point>(points) { points[0] };
            result.Add(points[0]);
            Simplify(ring, 0, far, epsilon, result);
            Simplify(ring, far, ring.Count - 1, epsilon, result);
            result.RemoveAt(result.Count - 1);
        }

        private static void Simplify(List<Point> points, int first, int last, double epsilon, List<Point> result)
        {
            var index = -1;
            double max = 0;
            for (var i = first + 1; i < last; i++)
            {
                var d = LineDistance(points[i], points[first], points[last]);
                if (d > max)
                {
                    max = d;
                    index = i;
                }
            }
            if (index >= 0 && max > epsilon)
            {
                Simplify(points, first, index, epsilon, result);
                Simplify(points, index, last, epsilon, result);
            }
            else
            {
                result.Add(points[last]);
            }
        }

        private static double LineDistance(Point p, Point a, Point b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            var length = Math.Sqrt(dx * dx + dy * dy);
            return length == 0 ? Distance(p, a) : Math.Abs(dy * (p.X - a.X) - dx * (p.Y - a.Y)) / length;
        }

        private static double Distance(Point a, Point b) => Math.Sqrt((double)(a.X - b.X) * (a.X - b.X) + (double)(a.Y - b.Y) * (a.Y - b.Y));

        /// <summary>Draws the contours (all for a negative index) as closed one-pixel polylines.</summary>
        public static void DrawContours(IInputOutputArray image, IInputArray contours, int contourIdx, MCvScalar color,
            int thickness = 1)
        {
            var target = (Mat)image;
            var all = ((VectorOfVectorOfPoint)contours).Vectors;
            for (var i = 0; i < all.Count; i++)
            {
                if (contourIdx >= 0 && i != contourIdx) continue;
                var points = all[i].Points;
                for (var j = 0; j < points.Count; j++)
                {
                    DrawLine(target, points[j], points[(j + 1) % points.Count], color);
                }
            }
        }

        private static void DrawLine(Mat mat, Point a, Point b, MCvScalar color)
        {
            int dx = Math.Abs(b.X - a.X), dy = -Math.Abs(b.Y - a.Y), sx = a.X < b.X ? 1 : -1, sy = a.Y < b.Y ? 1 : -1;
            int err = dx + dy, x = a.X, y = a.Y;
            while (true)
            {
                if (x >= 0 && y >= 0 && x < mat.Cols && y < mat.Rows)
                {
                    for (var c = 0; c < mat.NumberOfChannels; c++) mat.Set(y, x, c, color[c]);
                }
                if (x == b.X && y == b.Y) break;
                var e2 = 2 * err;
                if (e2 >= dy) { err += dy; x += sx; }
                if (e2 <= dx) { err += dx; y += sy; }
            }
        }
    }
}
