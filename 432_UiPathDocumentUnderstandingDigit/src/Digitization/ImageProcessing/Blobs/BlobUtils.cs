/*
 * Turns binary 8-bit grayscale images into blobs in two ways. Connected-component labelling with
 * 8-connectivity yields bounding rectangles and, for full blobs, every labelled pixel. External
 * contour tracing yields outlines that are polygon-approximated and classified through
 * ShapeDetector. Both component paths drop stats row 0 as background; ExtractBlobs then scans the
 * label matrix, where label index+1 matches stats row index+1. The contour path filters by the
 * settings' size limits, can thin the outline to its outer points, and measures fullness as the
 * share of 255-valued pixels in the bounding box. RemoveBlobs paints each blob rectangle 255 in a
 * locked Bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal class BlobUtils
    {
        /// <summary>
        /// The inputs must be strictly binary; CountPixelsInsideRectangle throws on any pixel that
        /// is neither this value nor WhiteColor.
        /// </summary>
        private const int BlackColor = 0;

        private const int WhiteColor = 255;

        /// <summary>
        /// Mirrors one row of the stats matrix from ConnectedComponentsWithStats, which holds left,
        /// top, width, height and area as five 32-bit ints; MapStatsRow copies the raw row bytes
        /// into it.
        /// </summary>
        private struct CCStatsOp
        {
            /// <summary>
            /// Must stay the first field so its X, Y, Width and Height line up with the first four
            /// stats columns.
            /// </summary>
            public Rectangle Rectangle;

            /// <summary>
            /// Pixel count of the component, taken from the fifth stats column.
            /// </summary>
            public int Area;
        }

        // Uses 8-connectivity
        public static BasicBlob[] ExtractBasicBlobs(Emgu.CV.Mat image)
        {
            Check.Condition(OpenCVUtils.IsGrayscale(image), "Expected 8bpp grayscale image");
            // Only the stats matrix is kept; ToArray must run before it is disposed, because
            // MapBlobStats reads rows lazily.
            using var stats = GetConnectedComponentStats(image);
            
            return MapBlobStats(stats).Select(s => new BasicBlob(s.Rectangle)).ToArray();
        }

        /// <summary>
        /// Returns one Blob per non-background component, holding its rectangle and every pixel
        /// that carries its label.
        /// </summary>
        public static Blob[] ExtractBlobs(Emgu.CV.Mat image)
        {
            Check.Condition(OpenCVUtils.IsGrayscale(image), "Expected 8bpp grayscale image");
            var (labels, stats) = GetConnectedComponentLabelsAndStats(image);
            using (labels)
            using (stats)
            {
                // The index counts rows after the background row, so index + 1 is the label OpenCV
                // wrote for that component; e.g. the first kept row is stats row 1 and matches
                // pixels labelled 1. ToArray runs inside the using block because the selection
                // reads labels and stats lazily.
                return MapBlobStats(stats).Select((s, index) => ExtractBlobInfo(s.Rectangle, index + 1, labels)).ToArray();
            }
        }

        /// <summary>
        /// Lazy sequence: rows are read only when it is enumerated, so callers must enumerate it
        /// before disposing stats.
        /// </summary>
        private static IEnumerable<CCStatsOp> MapBlobStats(Emgu.CV.Mat stats)
        {
            // skip first as it belongs to the background
            return Enumerable.Range(0, stats.Rows).Skip(1).Select(i => MapStatsRow(stats, i));
        }

        /// <summary>
        /// The OpenCV call needs the labels and centroids matrices, but they are dropped here; only
        /// stats leave the method, and the caller owns and disposes it.
        /// </summary>
        private static Emgu.CV.Mat GetConnectedComponentStats(Emgu.CV.Mat image)
        {
            var stats = new Emgu.CV.Mat();
            try
            {
                using (var labels = Emgu.CV.Mat.Zeros(image.Height, image.Width, DepthType.Cv16U, 1))
                using (var centroids = new Emgu.CV.Mat())
                {
                    CvInvoke.ConnectedComponentsWithStats(image, labels, stats, centroids, LineType.EightConnected, DepthType.Cv16U);
                }

                return stats;
            }
            catch
            {
                // On failure the stats matrix is released before rethrowing, so nothing is leaked
                // to the caller.
                stats?.Dispose();
                throw;
            }
        }
        
        
        /// <summary>
        /// The caller owns and must dispose both matrices; labels holds a 16-bit component id per
        /// pixel, with 0 for background.
        /// </summary>
        private static (Emgu.CV.Mat labels, Emgu.CV.Mat stats) GetConnectedComponentLabelsAndStats(Emgu.CV.Mat image)
        {
            var stats = new Emgu.CV.Mat();
            var labels = Emgu.CV.Mat.Zeros(image.Height, image.Width, DepthType.Cv16U, 1);

            try
            {
                using (var centroids = new Emgu.CV.Mat())
                {
                    CvInvoke.ConnectedComponentsWithStats(image, labels, stats, centroids, LineType.EightConnected, DepthType.Cv16U);
                }

                return (labels, stats);
            }
            catch
            {
                labels?.Dispose();
                stats?.Dispose();
                throw;
            }
        }
        
        private static CCStatsOp MapStatsRow(Emgu.CV.Mat stats, int rowIndex)
        {
            using (var row = stats.Row(rowIndex))
            {
                var op = new CCStatsOp[1];
                // CopyTo into a one-element struct array reinterprets the row's five ints as a
                // single CCStatsOp.
                row.CopyTo(op);
                return op[0];
            }
        }

        // This detects blobs, using only edges (not filling every pixel), making it faster.
        // The downside is that the area coordinates for the Blob cannot be returned.
        public static ExtendedBlob[] ExtractBlobsWithExtendedInfo(Emgu.CV.Mat image)
        {
            Check.Condition(OpenCVUtils.IsGrayscale(image), "Expected 8bpp grayscale image");

            // Runs with default BlobExtractionSettings and keeps every contour point.
            return ExtractBlobsWithExtendedInfo(image, new BlobExtractionSettings());
        }

        public static ExtendedBlob[] ExtractBlobsWithExtendedInfo(
            Emgu.CV.Mat image, 
            BlobExtractionSettings settings, 
            bool discardAnyInsidePoints = false)
        {
            Check.Condition(OpenCVUtils.IsGrayscale(image), "Expected 8bpp grayscale image");

            var blobs = new List<ExtendedBlob>();
            
            using (VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint())
            {
                using (var hierarchy = new Emgu.CV.Mat())
                {
                    // External retrieval keeps only outermost contours, so holes and shapes nested
                    // inside another blob yield no blobs; ChainApproxNone keeps every boundary
                    // pixel, and these become the edge points.
                    CvInvoke.FindContours(image, contours, hierarchy, RetrType.External, ChainApproxMethod.ChainApproxNone);
                }

                for (var i = 0; i < contours.Size; i++)
                {
                    var contour = contours[i];
                    var points = contour.ToArray();
                    var rect = GetRectangle(points);
                    
                    if (rect.Width != 0 && rect.Height != 0)
                    {
                        // A null limit means no bound, and every bound is inclusive; e.g. with
                        // MinWidth 10 a 10-pixel-wide blob is kept and a 9-pixel one is skipped.
                        if (settings.MinWidth != null && rect.Width < settings.MinWidth)
                        {
                            continue;
                        }
                        
                        if (settings.MinHeight != null && rect.Height < settings.MinHeight)
                        {
                            continue;
                        }

                        if (settings.MaxWidth != null && rect.Width > settings.MaxWidth)
                        {
                            continue;
                        }
                        
                        if (settings.MaxHeight != null && rect.Height > settings.MaxHeight)
                        {
                            continue;
                        }

                        if (discardAnyInsidePoints)
                        {
                            // The outline is replaced by its per-row and per-column extreme points
                            // sorted by angle; both the stored edge points and the approximation
                            // then use this reduced set.
                            points = GetExteriorPoints(points);
                            contour = new VectorOfPoint(points);
                        }
                        
                        // The approximation is disposed once its points have been copied into
                        // arrays.
                        using (var approxContour = FindApproximation(image, settings, contour, i))
                        {
                            var blobPoints = approxContour.ToArray();
                            var polygonType = ShapeDetector.GetPolygonType(approxContour.ToArray());

                            InternalShapeType shapeType;
                            // Only Unknown and Triangle map one-to-one; every other PolygonType,
                            // all of them quadrilateral kinds, becomes Quadrilateral.
                            switch (polygonType)
                            {
                                case PolygonType.Unknown:
                                    shapeType = InternalShapeType.Unknown;
                                    break;
                                case PolygonType.Triangle:
                                    shapeType = InternalShapeType.Triangle;
                                    break;
                                default:
                                    shapeType = InternalShapeType.Quadrilateral;
                                    break;
                            }

                            // Counts 255-valued pixels, the foreground for FindContours, across
                            // the whole bounding box, so other shapes overlapping the box are
                            // counted too.
                            var fullness = GetFullness(image, rect, WhiteColor);

                            // IsQuadrilateral depends only on the corner count, so a four-corner
                            // outline classified Unknown still reports true.
                            blobs.Add(new ExtendedBlob(
                                rect,
                                fullness,
                                points,
                                blobPoints,
                                polygonType,
                                shapeType,
                                blobPoints.Length == 4));
                        }
                    }
                }
            }

            return blobs.ToArray();
        }

        /// <summary>
        /// Raises the ApproxPolyDP tolerance as a percentage of the closed perimeter, from the
        /// start percent toward the end percent in fixed steps. It stops at the first result with
        /// four or fewer vertices; otherwise the last, coarsest attempt is returned. Example: a
        /// perimeter of 400 at 2 percent gives an epsilon of 8 pixels. The caller owns the result.
        /// </summary>
        private static VectorOfPoint FindApproximation(Emgu.CV.Mat image, BlobExtractionSettings settings, VectorOfPoint contour, int debugIndex)
        {
            var arcLength = CvInvoke.ArcLength(contour, true);
            VectorOfPoint approxContour = null;

            try
            {
                for (float percent = settings.StartPolygonApproximationPercent;
                    percent < settings.EndPolygonApproximationPercent;
                    percent += settings.PolygonApproximationPercentStep)
                {
                    // Each earlier attempt is disposed before the next replaces it, so only the
                    // returned vector stays alive.
                    approxContour?.Dispose();
                    approxContour = new VectorOfPoint();
                    CvInvoke.ApproxPolyDP(contour, approxContour, arcLength * percent / 100, true);
                    if (approxContour.Size <= 4)
                    {
                        break;
                    }
                }
            }
            catch
            {
                approxContour?.Dispose();
                throw;
            }            

            return approxContour;
        }

        /// <summary>
        /// Keeps the leftmost and rightmost point of each row and the topmost and bottommost point
        /// of each column, dropping points that are interior along both axes, then orders the
        /// survivors around their centroid.
        /// </summary>
        private static Point[] GetExteriorPoints(Point[] points)
        {
            // for finding out the middle coordinates 
            var centroidSumX = 0;
            var centroidSumY = 0;

            var exteriorPoints = new HashSet<Point>();

            void Add(Point point)
            {
                // The set removes duplicates, so a point that is extreme in both its row and its
                // column adds to the centroid sums only once.
                if (exteriorPoints.Add(point))
                {
                    centroidSumX += point.X;
                    centroidSumY += point.Y;
                }
            }

            // Group points by y ascending and get the min and max X values for the group
            var yGroups = points.GroupBy(p => p.Y).Select(g => g.OrderBy(p => p.X).ToList());
            foreach (var group in yGroups)
            {
                Add(group.First());
                Add(group.Last());
            }

            // Group points by x ascending and get the min and max Y values for the group
            var xGroups = points.GroupBy(p => p.X).Select(g => g.OrderBy(p => p.Y).ToList());
            foreach (var group in xGroups)
            {
                Add(group.First());
                Add(group.Last());
            }

            // Integer division truncates; e.g. sums 25 and 14 over 4 points give a centroid of (6,
            // 3).
            var centroid = new Point(
                centroidSumX / exteriorPoints.Count,
                centroidSumY / exteriorPoints.Count);

            // Sorting by Math.Atan2 of the x and y offsets (x passed first) gives a circular order
            // around the centroid, which ApproxPolyDP then treats as a closed polygon.
            return exteriorPoints
                .OrderBy(p => Math.Atan2(p.X - centroid.X, p.Y - centroid.Y))
                .ToArray();
        }

        /// <summary>
        /// Overwrites each blob's whole bounding rectangle with 255, including any other pixels
        /// inside it. Requires 8bpp indexed format, and rectangles are written without clipping.
        /// </summary>
        public static void RemoveBlobs(Bitmap bitmap, IEnumerable<Blob> blobs)
        {
            Check.Condition(bitmap.PixelFormat == PixelFormat.Format8bppIndexed, "Expected a 8bpp black and white image");

            var data = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.WriteOnly,
                bitmap.PixelFormat);
            try
            {
                foreach (var blob in blobs)
                {
                    OverwriteColor(data, blob.Rectangle, WhiteColor);
                }
            }
            finally
            {
                // Unlocking in finally releases the bitmap even if a write throws.
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// id is the component's label, so pixels of neighbouring components that fall inside the
        /// same rectangle are left out.
        /// </summary>
        private static Blob ExtractBlobInfo(Rectangle rect, int id, Emgu.CV.Mat labels)
        {
            var points = GetCoveredPixelCoordinates(rect, id, labels).ToArray();
            return new Blob(rect, points);
        }

        /// <summary>
        /// Rounds to two decimals away from zero; e.g. 37 foreground pixels in a 5x10 box give
        /// 0.74. The default foreground is 0, but the contour path passes 255.
        /// </summary>
        private static float GetFullness(Emgu.CV.Mat image, Rectangle rect, int foregroundColor = BlackColor)
        {
            return (float) Math.Round((double) CountPixelsInsideRectangle(image, rect, foregroundColor) / (rect.Width * rect.Height), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Scans only the rectangle, row by row, so coordinates come out ordered by y and then by
        /// x; null labels give an empty array. Positions are narrowed to ushort.
        /// </summary>
        private static unsafe ShortCoordinate[] GetCoveredPixelCoordinates(Rectangle rect, int id, Emgu.CV.Mat labels)
        {
            if (labels == null)
            {
                return new ShortCoordinate[0];
            }

            var result = new List<ShortCoordinate>();
            ushort left = (ushort) rect.Left;
            ushort top = (ushort) rect.Top;
            ushort right = (ushort) (left + rect.Width);
            ushort bottom = (ushort) (top + rect.Height);

            ushort* data = (ushort*) labels.GetDataPointer();

            for (ushort y = top; y < bottom; y++)
            {
                for (ushort x = left; x < right; x++)
                {
                    // Row y starts y * Width elements in, treating the label matrix as densely
                    // packed 16-bit values.
                    var pixel = (data + y * labels.Width)[x];
                    if (pixel == id)
                    {
                        result.Add(new ShortCoordinate(x, y));
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Throws if the rectangle's right or bottom edge passes the image, and throws at the first
        /// pixel that is neither 0 nor 255, so it also checks that the box is strictly binary.
        /// </summary>
        private static unsafe int CountPixelsInsideRectangle(Emgu.CV.Mat image, Rectangle rect, int foregroundColor)
        {
            int count = 0;

            var left = rect.Left;
            var top = rect.Top;
            var right = left + rect.Width;
            var bottom = top + rect.Height;
            if (right > image.Width || bottom > image.Height)
            {
                throw new Exception("Out of bounds");
            }

            var pointer = (byte*) image.GetDataPointer();
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // Row y starts y * Width bytes in, treating the image as densely packed
                    // one-byte pixels.
                    var pixel = (pointer + y * image.Width)[x];
                    if (pixel != WhiteColor && pixel != BlackColor)
                    {
                        throw new Exception("The input image is not black and white");
                    }

                    if (pixel == foregroundColor)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        private static unsafe void OverwriteColor(BitmapData image, Rectangle rect, byte newColor)
        {
            int left = rect.Left;
            int top = rect.Top;
            int right = left + rect.Width;
            int bottom = top + rect.Height;

            var pointer = (byte*) image.Scan0;
            // After a row's Width bytes are written, advancing by Stride - Width lands on the left
            // column of the next row; e.g. with stride 104, left 5 and width 10, row 0 ends at
            // offset 15, and adding 94 gives 109, which is row 1, column 5.
            int leftovers = image.Stride - rect.Width;
            // Moves to the top-left pixel of the rectangle; the 8bpp format means one byte per
            // pixel.
            pointer += top * image.Stride + left;
            for (int y = top; y < bottom; y++)
            {
                int x = left;
                while (x < right)
                {
                    *pointer = newColor;
                    x++;
                    pointer++;
                }

                pointer += leftovers;
            }
        }
        
        /// <summary>
        /// Bounds are inclusive, so one is added to the width and height: points (2,3), (5,3) and
        /// (2,7) give X 2, Y 3, Width 4, Height 5, and a single point gives a 1x1 rectangle.
        /// </summary>
        internal static Rectangle GetRectangle(IEnumerable<Point> points)
        {
            Point left = new Point(int.MaxValue, int.MaxValue);
            Point right = new Point(int.MinValue, int.MinValue);

            foreach (var point in points)
            {
                left.X = Math.Min(left.X, point.X);
                left.Y = Math.Min(left.Y, point.Y);
                right.X = Math.Max(right.X, point.X);
                right.Y = Math.Max(right.Y, point.Y);
            }

            return new Rectangle(left.X, left.Y, right.X - left.X + 1, right.Y - left.Y + 1);
        }
    }
}
