/*
 * Finds a single checkbox in a shred image: the image is wrapped in an OmrShredImage, and its
 * transformed version is split into blobs with polygon data. A blob is kept only if it is one of
 * six quadrilateral types, has a width-to-height ratio near 1, and spans more than a sixth of the
 * image width on both axes of its corners. Each kept blob gets a confidence from its side ratio
 * times a shape penalty, and is marked checked by sampling _omrImage.Image through
 * OmrImageUtils.IsRectangleChecked. DetectCheckbox returns the checkbox only when exactly one is
 * found, and disposes the detector either way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.TorvaVio.OCR.OMR;
using Rectangle = System.Drawing.Rectangle;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes
{
    public sealed class ShredCheckboxDetector : IDisposable
    {
        /// <summary>
        /// Multipliers on the side ratio: a square keeps its full ratio and a trapezoid loses 20%;
        /// a type missing here gives confidence -1.
        /// </summary>
        private static readonly IDictionary<PolygonType, float> s_polygonTypePenalties = new Dictionary<PolygonType, float>
        {
            {PolygonType.Square, 1f},
            {PolygonType.Rectangle, 0.95f},
            {PolygonType.Parallelogram, 0.9f},
            {PolygonType.Rhombus, 0.85f},
            {PolygonType.Trapezoid, 0.8f},
            {PolygonType.RightAngledTrapezoid, 0.8f}
        };

        private readonly OmrShredImage _omrImage;
        private readonly int _minCheckboxSize;

        private ShredCheckboxDetector(Bitmap image, string correlationId)
        {
            // Integer division: on a 100-pixel-wide image, both corner spans must exceed 16
            // pixels.
            _minCheckboxSize = image.Width / 6;
            _omrImage = new OmrShredImage(image, correlationId);
        }

        public static RawData.RawCheckbox DetectCheckbox(Bitmap image, string correlationId)
        {
            using (var checkboxDetector = new ShredCheckboxDetector(image, correlationId))
            {
                var checkboxes = checkboxDetector.Detect();
                // Zero candidates and several candidates both give null.
                return checkboxes.Count == 1 ? checkboxes.Single() : null;
            }
        }

        public void Dispose()
        {
            _omrImage?.Dispose();
        }

        private IReadOnlyList<RawData.RawCheckbox> Detect()
        {
            // The transformed Mat is disposed when this block ends, so the lazy query must be run
            // by ToList inside it; IsChecked reads _omrImage.Image, not this Mat.
            using (var transformedImage = _omrImage.GetTransformedImage())
            {
                var blobs = GetBlobs(transformedImage);

                var rects = blobs
                    .Select(b =>
                    {
                        var looksLikeCheckbox = LooksLikeCheckbox(b, out var confidence);
                        return new { Confidence = confidence, Blob = b, LooksLikeCheckbox = looksLikeCheckbox };
                    })
                    .Where(c => c.LooksLikeCheckbox)
                    .Select(c => CheckboxUtils.ToRawCheckbox(c.Blob, c.Confidence, IsChecked(c.Blob)));

                return rects.ToList();
            }
        }

        private static IEnumerable<ExtendedBlob> GetBlobs(Emgu.CV.Mat image)
        {
            return BlobUtils.ExtractBlobsWithExtendedInfo(image);
        }

        private bool LooksLikeCheckbox(ExtendedBlob blob, out float confidence)
        {
            return IsSquareish(blob, out confidence) && IsDecentSize(blob);
        }

        private static bool IsSquareish(ExtendedBlob blob, out float confidence)
        {
            confidence = -1f;
            // Confidence stays -1 when the shape test fails, because && then skips the aspect
            // check that sets it.
            return HasProperShape(blob) && HasProperAspectRatio(blob, out confidence);
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        private static bool HasProperAspectRatio(ExtendedBlob blob, out float confidence)
        {
            var rectangle = blob.Rectangle;
            // The test passes while the ratio lies strictly between 0.2 and 1.8; for example, a
            // 30x20 box gives 1.5 and |1-1.5| = 0.5 passes.
            var aspectRatio = rectangle.Width / (float)rectangle.Height;

            //to assign to a variable to be used later.
            confidence = ComputeCheckboxConfidence(blob);

            //the rectangle should be reasonably close to the 1 to 1 aspect ratio of a checkbox.
            //making this too permissive leads to erroneous matches.
            return System.Math.Abs(1d - aspectRatio) < 0.8f;
        }


        private static bool HasProperShape(ExtendedBlob blob)
        {
            // The shape must be one of the quadrilaterals below.
            // Anything else is wrong.
            return blob.PolygonType == PolygonType.Rectangle
                || blob.PolygonType == PolygonType.Square
                || blob.PolygonType == PolygonType.Parallelogram
                || blob.PolygonType == PolygonType.Rhombus
                || blob.PolygonType == PolygonType.Trapezoid
                || blob.PolygonType == PolygonType.RightAngledTrapezoid
                ;
        }

        private bool IsDecentSize(ExtendedBlob blob)
        {
            // Measured on the axis-aligned span of the polygon corners rather than on the bounding
            // rectangle.
            var corners = blob.CornerPoints;

            var minX = corners.Min(p => p.X);
            var maxX = corners.Max(p => p.X);
            var minY = corners.Min(p => p.Y);
            var maxY = corners.Max(p => p.Y);
            var width = maxX - minX;
            var height = maxY - minY;
            var relevantSize = width > _minCheckboxSize && height > _minCheckboxSize;

            return relevantSize;
        }

        private bool IsChecked(ExtendedBlob blob)
        {
            // A quarter of the bounding width is trimmed from every side, so a 40-pixel-wide box
            // is sampled only over its middle 20 columns; the same padding also trims rows.
            var padding = (int)(blob.Rectangle.Width * 0.25f);

            return OmrImageUtils.IsRectangleChecked(_omrImage.Image, blob, padding: padding);
        }

        private static float ComputeCheckboxConfidence(ExtendedBlob blob)
        {
            var rectangle = blob.Rectangle;

            //assigning a higher weight to higher dimension values and lower weights for lower dimension values.
            //this is to aim at finding the optmal polygon that pertains maximum to a checkbox. 
            if (s_polygonTypePenalties.ContainsKey(blob.PolygonType))
            {
                // For example, a 30x20 blob of type Rectangle gives 20/30 * 0.95, about 0.63.
                return (float)System.Math.Min(rectangle.Width, rectangle.Height) / System.Math.Max(rectangle.Width, rectangle.Height) * s_polygonTypePenalties[blob.PolygonType];
            }

            //as default for error cases, return -1. 
            //this corresponds to the confidence value for possibility of a 
            //checkbox that needs to be marked "erroneous" and not be detected.
            return -1f;
        }
    }
}
