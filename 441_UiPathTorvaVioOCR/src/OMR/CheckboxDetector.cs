using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AForge.Imaging;
using AForge.Math.Geometry;

namespace UiPath.TorvaVio.OCR.OMR
{
    /// <summary>
    /// Finds the checkboxes of a whole page on its high-res image. Their sizes are measured against
    /// the page's characters, scaled from original-image coordinates to the high-res image by the
    /// factors; the checkboxes are returned in high-res coordinates on the unrotated page.
    /// </summary>
    internal static class CheckboxDetector
    {
        /// <summary>
        /// A checkbox is wider and taller than half the average character size and narrower and
        /// lower than 1.8 times it: with characters of 20 px, between 10 and 36 px.
        /// </summary>
        private const double MinCheckboxMultiplier = 0.5;
        private const double MaxCheckboxMultiplier = 1.8;
        private const float MinConfidence = 0.5f;
        private const float SmallSkewAngle = 0.5f;

        private static readonly IDictionary<PolygonSubType, float> s_polygonTypePenalties = new Dictionary<PolygonSubType, float>
        {
            {PolygonSubType.Square, 1.0f},
            {PolygonSubType.Rectangle, 0.95f},
            {PolygonSubType.Parallelogram, 0.9f},
            {PolygonSubType.Rhombus, 0.85f},
            {PolygonSubType.Trapezoid, 0.8f}
        };

        public static IReadOnlyList<Checkbox> DetectCheckboxes(Bitmap image, OcrResult ocrResult, float horizontalFactor, float verticalFactor)
        {
            // Without characters there is no size to measure checkboxes by.
            var characters = ocrResult.Characters.Where(c => !char.IsWhiteSpace(c.Char) && c.Width > 0 && c.Height > 0).ToList();
            if (characters.Count == 0)
            {
                return new List<Checkbox>();
            }

            var averageCharacterSize = characters.Average(c => Math.Max(c.Width * horizontalFactor, c.Height * verticalFactor));
            var minCheckboxSize = (int)Math.Ceiling(averageCharacterSize * MinCheckboxMultiplier);
            var maxCheckboxSize = (int)Math.Ceiling(averageCharacterSize * MaxCheckboxMultiplier);

            // Skews of half a degree or less are left alone, both on the image and on the results.
            var skewAngle = ocrResult.SkewAngle;
            var isSmallSkewAngle = Math.Abs(skewAngle) <= SmallSkewAngle;

            using (var omrImage = new OmrImage(image, skewAngle, isSmallSkewAngle))
            using (var rotationMatrix = RotationMatrix.CreateRotationMatrix(skewAngle, isSmallSkewAngle, new PointF(image.Width / 2f, image.Height / 2f)))
            {
                List<Checkbox> checkboxes;
                using (var erodedImage = omrImage.GetBlackAndWhiteErodedImage())
                {
                    var blobs = OmrImage.GetBlobsFromImage(erodedImage, maxCheckboxSize, maxCheckboxSize, out BlobCounter blobCounter);
                    var shapeChecker = new SimpleShapeChecker
                    {
                        MinAcceptableDistortion = 0.45f,
                        RelativeDistortionLimit = 0.0267f
                    };

                    checkboxes = blobs
                        .Select(b => BlobWrapper.Wrap(blobCounter, shapeChecker, b))
                        .Where(b => IsCheckboxShape(b) && IsDecentSize(b, minCheckboxSize, maxCheckboxSize))
                        .Select(b => (Blob: b, Confidence: ComputeCheckboxConfidence(b)))
                        .Where(b => b.Confidence >= MinConfidence)
                        .Select(b => new Checkbox(b.Blob.CornerPointsAsPoints(), IsChecked(omrImage, b.Blob), b.Blob.Blob.Rectangle, b.Confidence))
                        .ToList();
                }

                // The image was straightened by turning it back by the skew angle; turning the
                // checkboxes the other way puts them on the page as it is.
                return checkboxes.Select(c => rotationMatrix.RotateCheckBox(c, RotationType.CounterClockWise)).ToList();
            }
        }

        /// <summary>
        /// A four-sided shape whose width to height ratio lies strictly between 0.62 and 1.38.
        /// </summary>
        private static bool IsCheckboxShape(BlobWrapper blob)
        {
            if (!s_polygonTypePenalties.ContainsKey(blob.PolygonSubType))
            {
                return false;
            }

            var aspectRatio = (float)blob.Blob.Rectangle.Width / blob.Blob.Rectangle.Height;
            return Math.Abs(1.0 - aspectRatio) < 0.38f;
        }

        private static bool IsDecentSize(BlobWrapper blob, int minCheckboxSize, int maxCheckboxSize)
        {
            var width = blob.Blob.Rectangle.Width;
            var height = blob.Blob.Rectangle.Height;
            return width > minCheckboxSize && height > minCheckboxSize && width < maxCheckboxSize && height < maxCheckboxSize;
        }

        /// <summary>
        /// The short side over the long side times the shape weight, e.g. a 40x50 rectangle gives
        /// 0.8 * 0.95 = 0.76.
        /// </summary>
        private static float ComputeCheckboxConfidence(BlobWrapper blob)
        {
            var rectangle = blob.Blob.Rectangle;
            return (float)Math.Min(rectangle.Width, rectangle.Height) / Math.Max(rectangle.Width, rectangle.Height) * s_polygonTypePenalties[blob.PolygonSubType];
        }

        private static bool IsChecked(OmrImage omrImage, BlobWrapper blob)
        {
            var padding = (int)(blob.Blob.Rectangle.Width * 0.25f);
            return OmrImageUtils.IsRectangleChecked(omrImage.Image, blob, padding);
        }
    }
}
