using System;
using System.Drawing.Drawing2D;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.Pdf
{
    internal static class DocoticExtensions
    {
        /// <summary>
        /// The switch treats the crop-relative box and page Width/Height as the unrotated page. R90
        /// and R270 swap width and height. Subtracted coordinates are clamped at 0, so a box
        /// hanging over the edge never gets a negative origin. Example for R90 with page Height 800
        /// and box.Bottom 60: the new left is 800 - 60 = 740 and the new top is the old left.
        /// </summary>
        public static Box ToBox(this PdfRectangle rectangle, PdfPageWrapper page)
        {
            // Move relative to the crop box.
            var box = rectangle.ToBox(page.CropBox.Top, page.CropBox.Left);

            switch (page.Rotation)
            {
                case PdfRotation.None:
                    // No other rotation, nothing more is needed.
                    return box;
                case PdfRotation.R90:
                    return Box.CreateUnchecked(box.Left, Math.Max(0, page.Height - box.Bottom), box.Height, box.Width);
                case PdfRotation.R180:
                    return Box.CreateUnchecked(Math.Max(0, page.Height - box.Bottom), Math.Max(0, page.Width - box.Right),
                                               box.Width, box.Height);
                case PdfRotation.R270:
                    return Box.CreateUnchecked(Math.Max(0, page.Width - box.Right), box.Top, box.Height, box.Width);
                default:
                    throw new InvalidOperationException("Unexpected page rotation " + page.Rotation);
            }
        }

        private static Box ToBox(
            this PdfRectangle rectangle, double offsetTop = 0.0, double offsetLeft = 0.0)
        {
            // Coordinates left of or above the offset are clamped to 0; for example, Top 30 with
            // crop top 50 gives 0, not -20.
            var top = rectangle.Top - offsetTop > 0 ? rectangle.Top - offsetTop : 0;
            var left = rectangle.Left - offsetLeft > 0 ? rectangle.Left - offsetLeft : 0;
            // Abs makes the size the same whichever corner order the rectangle was stored with.
            var width = Math.Abs(rectangle.Width);
            var height = Math.Abs(rectangle.Height);

            // UiPath.DocumentProcessing.Contracts.Box does not allow 0 width and height
            if (Math.Abs(height) < double.Epsilon)
            {
                // A degenerate rectangle, such as one with zero height, keeps its position and
                // gets this minimal size instead.
                height = 0.1;
            }

            if (Math.Abs(width) < double.Epsilon)
            {
                width = 0.1;
            }

            return Box.CreateUnchecked(top, left, width, height);
        }

        public static Box GetBox(this PdfPath path, PdfPageWrapper page)
        {
            // Minima start at MaxValue and maxima at MinValue, so the first point visited sets all
            // four.
            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;

            foreach (PdfSubpath subpath in path.Subpaths)
            {
                foreach (PdfPathSegment segment in subpath.Segments)
                {
                    UpdateMinMax(segment, ref minX, ref maxX, ref minY, ref maxY);
                }
            }

            return GetBox(minX, maxX, minY, maxY, page, path);
        }

        /// <summary>
        /// Bounds one subpath only, but takes the owning path because the transform comes from the
        /// path; PdfPageWrapper.GetSubpathBox caches these results.
        /// </summary>
        public static Box GetBox(this PdfSubpath subpath, PdfPageWrapper page, PdfPath path)
        {
            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;

            foreach (PdfPathSegment segment in subpath.Segments)
            {
                UpdateMinMax(segment, ref minX, ref maxX, ref minY, ref maxY);
            }

            return GetBox(minX, maxX, minY, maxY, page, path);
        }

        private static Box GetBox(double minX, double maxX, double minY, double maxY, PdfPageWrapper page, PdfPath path)
        {
            // The box is built in the path's untransformed coordinate space: top is minY and left
            // is minX.
            var bbox = Box.CreateUnchecked(minY, minX, maxX - minX, maxY - minY);

            if (path.IsTransformed)
            {
                // The System.Drawing matrix is disposable, hence the using block around the
                // transform.
                using (var matrix = ToMatrix(path.TransformationMatrix))
                {
                    bbox = bbox.Transform(matrix);
                }
            }

            // Order matters: the box is first moved into media-box-relative coordinates, then
            // de-rotated against the page Width and Height.
            bbox = bbox.Translate(-page.MediaBox.Left, -page.MediaBox.Top);
            return bbox.DeRotate(page.Rotation.ToDomRotation(), page.Width, page.Height);
        }

        private static void UpdateMinMax(PdfPathSegment segment,
            ref double minX, ref double maxX, ref double minY, ref double maxY)
        {
            switch (segment.Type)
            {
                // Rectangle segments contribute their Bounds edges directly instead of corner
                // points.
                case PdfPathSegmentType.Rectangle:
                    var rectangleSegment = (PdfRectangleSegment)segment;
                    if (minX > rectangleSegment.Bounds.Left)
                    {
                        minX = rectangleSegment.Bounds.Left;
                    }

                    if (maxX < rectangleSegment.Bounds.Right)
                    {
                        maxX = rectangleSegment.Bounds.Right;
                    }

                    if (minY > rectangleSegment.Bounds.Top)
                    {
                        minY = rectangleSegment.Bounds.Top;
                    }

                    if (maxY < rectangleSegment.Bounds.Bottom)
                    {
                        maxY = rectangleSegment.Bounds.Bottom;
                    }

                    break;

                case PdfPathSegmentType.Point:
                    UpdateMinMax(((PdfPointSegment)segment).Value, ref minX, ref maxX, ref minY, ref maxY);
                    break;

                case PdfPathSegmentType.Line:
                    var line = (PdfLineSegment)segment;
                    UpdateMinMax(line.Start, ref minX, ref maxX, ref minY, ref maxY);
                    UpdateMinMax(line.End, ref minX, ref maxX, ref minY, ref maxY);
                    break;

                // Control points are included, so the box encloses the whole control polygon and
                // can be larger than the drawn curve.
                case PdfPathSegmentType.Bezier:
                    var bezier = (PdfBezierSegment)segment;
                    UpdateMinMax(bezier.Start, ref minX, ref maxX, ref minY, ref maxY);
                    UpdateMinMax(bezier.FirstControl, ref minX, ref maxX, ref minY, ref maxY);
                    UpdateMinMax(bezier.SecondControl, ref minX, ref maxX, ref minY, ref maxY);
                    UpdateMinMax(bezier.End, ref minX, ref maxX, ref minY, ref maxY);
                    break;

                case PdfPathSegmentType.CloseSubpath:
                    var close = (PdfCloseSubpathSegment)segment;
                    UpdateMinMax(close.Start, ref minX, ref maxX, ref minY, ref maxY);
                    UpdateMinMax(close.End, ref minX, ref maxX, ref minY, ref maxY);
                    break;

                default:
                    // Any segment type not listed stops the whole box computation with an
                    // exception.
                    throw new InvalidOperationException($"Unsupported PDF segment type {segment.Type}");
            }
        }

        private static void UpdateMinMax(PdfPoint point, ref double minX, ref double maxX, ref double minY, ref double maxY)
        {
            if (minX > point.X)
            {
                minX = point.X;
            }

            if (maxX < point.X)
            {
                maxX = point.X;
            }

            if (minY > point.Y)
            {
                minY = point.Y;
            }

            if (maxY < point.Y)
            {
                maxY = point.Y;
            }
        }

        /// <summary>
        /// Components are narrowed to float for System.Drawing.Drawing2D.Matrix, so very large
        /// offsets lose precision.
        /// </summary>
        private static Matrix ToMatrix(this PdfMatrix matrix)
        {
            return new Matrix(
                (float)matrix.M11, (float)matrix.M12,
                (float)matrix.M21, (float)matrix.M22,
                (float)matrix.OffsetX, (float)matrix.OffsetY);
        }


        /// <summary>
        /// Maps a page rotation to the contract Rotation: R90 becomes CCW and R270 becomes CW. An
        /// unknown value yields Rotation.Invalid instead of throwing, unlike ToBox.
        /// </summary>
        public static Rotation ToDomRotation(this PdfRotation pageRotation)
        {
            switch (pageRotation)
            {
                case PdfRotation.None:
                    return Rotation.None;
                case PdfRotation.R90:
                    return Rotation.CCW;
                case PdfRotation.R180:
                    return Rotation.Flip;
                case PdfRotation.R270:
                    return Rotation.CW;
                default:
                    // should not happen
                    return Rotation.Invalid;
            }
        }
    }
}
