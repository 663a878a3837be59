// Stand-in for the AForge.NET imaging library: intensity statistics and blobs (connected objects of non-black pixels).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AForge.Math;

namespace AForge.Imaging
{
    /// <summary>Per column: the sum of the gray values of an 8bpp image.</summary>
    public class HorizontalIntensityStatistics
    {
        public HorizontalIntensityStatistics(Bitmap image)
        {
            var p = Pixels.Read(image);
            var values = new int[p.Width];
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                    values[x] += p.Gray(x, y);
            Gray = new Histogram(values);
        }

        public Histogram Gray { get; }
    }

    /// <summary>Per row: the sum of the gray values of an 8bpp image.</summary>
    public class VerticalIntensityStatistics
    {
        public VerticalIntensityStatistics(Bitmap image)
        {
            var p = Pixels.Read(image);
            var values = new int[p.Height];
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                    values[y] += p.Gray(x, y);
            Gray = new Histogram(values);
        }

        public Histogram Gray { get; }
    }

    public class Blob
    {
        public Blob(int id, Rectangle rectangle, int area)
        {
            ID = id;
            Rectangle = rectangle;
            Area = area;
        }

        public int ID { get; }
        public Rectangle Rectangle { get; }
        public int Area { get; }

        /// <summary>The share of the bounding rectangle that the blob's pixels fill.</summary>
        public double Fullness => (double)Area / (Rectangle.Width * Rectangle.Height);
    }

    public interface IBlobsFilter
    {
        /// <summary>True keeps the blob.</summary>
        bool Check(Blob blob);
    }

    /// <summary>Labels the 8-connected objects of pixels brighter than black.</summary>
    public class BlobCounter
    {
        public BlobCounter()
        {
        }

        public BlobCounter(Bitmap image)
        {
            ProcessImage(image);
        }

        public bool FilterBlobs { get; set; }
        public int MinWidth { get; set; } = 1;
        public int MinHeight { get; set; } = 1;
        public int MaxWidth { get; set; } = int.MaxValue;
        public int MaxHeight { get; set; } = int.MaxValue;
        public IBlobsFilter BlobsFilter { get; set; }

        /// <summary>The label of each pixel, row by row; 0 is the background, blob IDs start at 1.</summary>
        public int[] ObjectLabels { get; private set; }
        public int ObjectsCount => _blobs.Count;

        private List<Blob> _blobs = new List<Blob>();
        private int _imageWidth;

        public void ProcessImage(Bitmap image)
        {
            var p = Pixels.Read(image);
            var labels = new int[p.Width * p.Height];
            var blobs = new List<(Rectangle Rectangle, int Area)>();
            var stack = new Stack<int>();
            for (var start = 0; start < labels.Length; start++)
            {
                if (labels[start] != 0 || p.Gray(start % p.Width, start / p.Width) == 0)
                    continue;
                int label = blobs.Count + 1, area = 0;
                int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
                labels[start] = label;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    var i = stack.Pop();
                    int x = i % p.Width, y = i / p.Width;
                    area++;
                    left = System.Math.Min(left, x); right = System.Math.Max(right, x);
                    top = System.Math.Min(top, y); bottom = System.Math.Max(bottom, y);
                    for (var dy = -1; dy <= 1; dy++)
                        for (var dx = -1; dx <= 1; dx++)
                        {
                            int nx = x + dx, ny = y + dy;
                            if (nx < 0 || ny < 0 || nx >= p.Width || ny >= p.Height) continue;
                            var n = ny * p.Width + nx;
                            if (labels[n] != 0 || p.Gray(nx, ny) == 0) continue;
                            labels[n] = label;
                            stack.Push(n);
                        }
                }
                blobs.Add((new Rectangle(left, top, right - left + 1, bottom - top + 1), area));
            }

            var all = blobs.Select((b, i) => new Blob(i + 1, b.Rectangle, b.Area)).ToList();
            var kept = FilterBlobs ? all.Where(Keep).ToList() : all;
            if (kept.Count != all.Count)
            {
                // Dropped objects go back to the background and the rest are numbered anew.
                var map = new int[all.Count + 1];
                for (var i = 0; i < kept.Count; i++)
                    map[kept[i].ID] = i + 1;
                for (var i = 0; i < labels.Length; i++)
                    labels[i] = map[labels[i]];
                kept = kept.Select((b, i) => new Blob(i + 1, b.Rectangle, b.Area)).ToList();
            }
            ObjectLabels = labels;
            _imageWidth = p.Width;
            _blobs = kept;
        }

        /// <summary>The blob's outline: the leftmost and rightmost pixel of each of its rows and the topmost and bottommost of each column.</summary>
        public List<IntPoint> GetBlobsEdgePoints(Blob blob)
        {
            var points = new HashSet<IntPoint>();
            var r = blob.Rectangle;
            for (var y = r.Top; y < r.Bottom; y++)
            {
                int first = -1, last = -1;
                for (var x = r.Left; x < r.Right; x++)
                    if (ObjectLabels[y * _imageWidth + x] == blob.ID) { if (first < 0) first = x; last = x; }
                if (first < 0) continue;
                points.Add(new IntPoint(first, y));
                points.Add(new IntPoint(last, y));
            }
            for (var x = r.Left; x < r.Right; x++)
            {
                int first = -1, last = -1;
                for (var y = r.Top; y < r.Bottom; y++)
                    if (ObjectLabels[y * _imageWidth + x] == blob.ID) { if (first < 0) first = y; last = y; }
                if (first < 0) continue;
                points.Add(new IntPoint(x, first));
                points.Add(new IntPoint(x, last));
            }
            return points.ToList();
        }

        private bool Keep(Blob blob)
        {
            if (BlobsFilter != null)
                return BlobsFilter.Check(blob);
            return blob.Rectangle.Width >= MinWidth && blob.Rectangle.Height >= MinHeight
                && blob.Rectangle.Width <= MaxWidth && blob.Rectangle.Height <= MaxHeight;
        }

        public Blob[] GetObjectsInformation() => _blobs.ToArray();
    }
}

namespace AForge.Imaging.Filters
{
    /// <summary>Turns black every object that the filter (or the size limits) drops.</summary>
    public class BlobsFiltering
    {
        public IBlobsFilter BlobsFilter { get; set; }

        public void ApplyInPlace(Bitmap image)
        {
            var counter = new BlobCounter { FilterBlobs = true, BlobsFilter = BlobsFilter };
            counter.ProcessImage(image);
            var p = Pixels.Read(image);
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                    if (counter.ObjectLabels[y * p.Width + x] == 0)
                        for (var c = 0; c < System.Math.Min(3, p.Bpp); c++)
                            p.Data[y * p.Stride + x * p.Bpp + c] = 0;
            p.Write(image);
        }
    }
}
