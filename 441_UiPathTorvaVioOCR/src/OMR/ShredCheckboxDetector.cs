/*
 * Finds a single checkbox in a small image and reports whether it is ticked. DetectCheckbox builds
 * an OmrShredImage, counts blobs on its eroded copy, keeps blobs whose polygon type, aspect ratio
 * and size fit a checkbox, and scores each one. Tick detection samples the preprocessed, uneroded
 * image inside each accepted blob. A result comes back only when exactly one candidate survives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AForge;
using AForge.Imaging;
using AForge.Math.Geometry;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.Utils.Collections;
using TracingHelper = UiPath.TorvaVio.ImageProcessing.TracingHelper;

namespace UiPath.TorvaVio.OCR.OMR
{
    internal sealed class ShredCheckboxDetector : IDisposable
    {
        private readonly OmrShredImage _omrImage;
        private readonly int _minCheckboxSize;

        /// <summary>
        /// Confidence multipliers by polygon type: shapes further from a square score lower.
        /// </summary>
        private static readonly IDictionary<PolygonSubType, float> s_polygonTypePenalties = new Dictionary<PolygonSubType, float>
        {
            {PolygonSubType.Square, 1.0f},
            {PolygonSubType.Rectangle, 0.95f},
            {PolygonSubType.Parallelogram, 0.9f},
            {PolygonSubType.Rhombus, 0.85f},
            {PolygonSubType.Trapezoid, 0.8f}
        };

        private ShredCheckboxDetector(Bitmap image)
        {
            // A candidate must exceed a fifth of the image width in both directions: a
            // 100-pixel-wide image requires more than 20 pixels.
            _minCheckboxSize = image.Width / 5;
            _omrImage = new OmrShredImage(image);
        }

        /// <summary>
        /// Zero or several candidates both give null.
        /// </summary>
        public static Checkbox DetectCheckbox(Bitmap image)
        {
            using (var detector = new ShredCheckboxDetector(image))
            {
                var checkboxes = detector.Detect();

                return checkboxes.Count == 1 ? checkboxes.Single() : null;
            }
        }

        private IReadOnlyList<Checkbox> Detect()
        {
            using (var transformedImage = _omrImage.GetTransformedImage())
            {
                // The query is enumerated by ToList inside the using block, while the transformed
                // bitmap is still alive.
                var checkboxes = GetBlobs(transformedImage)
                    .Select(b => new {
                        LooksLikeCheckbox = LooksLikeCheckbox(b, out var confidence),
                        Confidence = confidence, 
                        BlobWrapper = b})
                    .Where(b => b.LooksLikeCheckbox)
                    .Select(b => new Checkbox(
                        b.BlobWrapper.CornerPointsAsPoints(), 
                        IsChecked(b.BlobWrapper),
                        b.BlobWrapper.Blob.Rectangle,
                        b.Confidence))
                    .ToList();
                
                return checkboxes;
            }
        }

        private static IEnumerable<BlobWrapper> GetBlobs(Bitmap image)
        {
            var blobCounter = CreateBlobCounter(image);
            var shapeChecker = CreateShapeChecker();
            var blobs = blobCounter.GetObjectsInformation().Select(b => BlobWrapper.Wrap(blobCounter, shapeChecker, b));

            return blobs;
        }

        private static SimpleShapeChecker CreateShapeChecker()
        {
            return new SimpleShapeChecker
            {
                MinAcceptableDistortion = 0.45f,
                RelativeDistortionLimit = 0.0267f
            };
        }

        private static BlobCounter CreateBlobCounter(Bitmap image)
        {
            var blobCounter = new BlobCounter
            {
                FilterBlobs = true,
                MaxHeight = image.Height - 1,
                MaxWidth = image.Width - 1
            };

            blobCounter.ProcessImage(image);

            return blobCounter;
        }

        private bool LooksLikeCheckbox(BlobWrapper blob, out float confidence)
        {
            return IsSquareish(blob, out confidence) && IsDecentSize(blob);
        }

        /// <summary>
        /// Confidence is preset to -1 because &amp;&amp; skips the aspect-ratio check, which would
        /// set it, when the shape fails.
        /// </summary>
        private static bool IsSquareish(BlobWrapper blob, out float confidence)
        {
            confidence = -1.0f;

            return HasProperShape(blob) && HasProperAspectRatio(blob, out confidence);
        }

        private static bool HasProperAspectRatio(BlobWrapper blob, out float confidence)
        {
            var rectangle = blob.Blob.Rectangle;
            var aspectRatio = (float)rectangle.Width / rectangle.Height;

            confidence = ComputeCheckboxConfidence(blob);

            // Accepts width-to-height ratios strictly between 0.2 and 1.8: a 30x20 box gives 1.5
            // and passes.
            return Math.Abs(1.0 - aspectRatio) < 0.80f;
        }

        private static bool HasProperShape(BlobWrapper blob)
        {
            return blob.PolygonSubType == PolygonSubType.Rectangle ||
                   blob.PolygonSubType == PolygonSubType.Trapezoid ||
                   blob.PolygonSubType == PolygonSubType.Rhombus ||
                   blob.PolygonSubType == PolygonSubType.Square ||
                   blob.PolygonSubType == PolygonSubType.Parallelogram;
        }

        private bool IsDecentSize(BlobWrapper blob)
        {
            var points = blob.CornerPoints;
            var minX = points.Min(p => p.X);
            var maxX = points.Max(p => p.X);
            var minY = points.Min(p => p.Y);
            var maxY = points.Max(p => p.Y);
            var width = maxX - minX;
            var height = maxY - minY;

            return width > _minCheckboxSize && height > _minCheckboxSize;
        }

        private bool IsChecked(BlobWrapper blob)
        {
            // The interior is inset by a quarter of the blob width: a 40-pixel box is sampled 10
            // pixels in from each edge.
            var padding = (int)(blob.Blob.Rectangle.Width * 0.25f);

            return OmrImageUtils.IsRectangleChecked(_omrImage.Image, blob, padding);
        }

        /// <summary>
        /// Shorter side over longer side times the type penalty: a 40x50 Rectangle scores 0.8 *
        /// 0.95 = 0.76. Types outside the table score -1.
        /// </summary>
        private static float ComputeCheckboxConfidence(BlobWrapper blob)
        {
            var rectangle = blob.Blob.Rectangle;

            if (s_polygonTypePenalties.ContainsKey(blob.PolygonSubType))
            {
                return (float)Math.Min(rectangle.Width, rectangle.Height) /
                       Math.Max(rectangle.Width, rectangle.Height) *
                       s_polygonTypePenalties[blob.PolygonSubType];
            }

            return -1.0f;
        }

        public void Dispose()
        {
            _omrImage?.Dispose();
        }
    }
}
