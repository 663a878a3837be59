/*
 * Finds checkbox-like shapes on a page image and reports each one with a confidence and a checked
 * flag. The constructor builds a deskewed, thresholded OmrImage once. DetectCheckboxes derives a
 * size window from the average token size and extracts four-cornered blobs from an eroded copy. It
 * keeps the blobs that pass the shape, aspect, size and fill tests, drops those scoring below 0.5,
 * and samples the OmrImage to decide checked state. Results are finally rotated by the negated
 * skew. The OmrImage is released by Dispose, so results must be enumerated before disposal, which
 * the final ToList does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Emgu.CV;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;

internal sealed partial class ImageCheckboxDetector : IDisposable
{
    readonly OmrImage _omrImage;
    readonly string _correlationId;
    readonly RawPagePart _pagePart;
    readonly float? _skewAngle;
    /// <summary>
    /// Multipliers applied to the average token size; relaxed mode widens the window from 0.5–1.8
    /// to 0.2–3.
    /// </summary>
    readonly double _minCheckboxMultiplier = 0.5;
    readonly double _maxCheckboxMultiplier = 1.8;
    readonly double _imageScaling;

    public ImageCheckboxDetector(Bitmap image, RawPagePart pagePart, float skewAngle, string correlationId, double imageScaling = 1,
                                 bool useRelaxedConditions = false)
    {
        // An angle of magnitude 0.5 degrees or less becomes null, so preprocessing skips rotation
        // and SkewCheckboxes passes results through unchanged; for example, 0.4 becomes null and
        // −1.2 is kept.
        _skewAngle = IsSmallSkewAngle(skewAngle) ? null : skewAngle;
        _correlationId = correlationId;
        _omrImage = new OmrImage(image, _skewAngle, _correlationId);
        _pagePart = pagePart;
        _imageScaling = imageScaling;

        if (useRelaxedConditions)
        {
            _minCheckboxMultiplier = 0.2;
            _maxCheckboxMultiplier = 3;
        }
    }

    public void Dispose()
    {
        _omrImage?.Dispose();
    }

    const float MinConfidence = 0.5f;
    public IReadOnlyList<RawCheckbox> DetectCheckboxes(Bitmap image)
    {
        var avgTokenSize = GetAverageTokenSize();

        // Example: an average token size of 20 gives min ceil(10)=10 and max ceil(36)=36, so with
        // strict comparisons sides of 11 to 35 pixels qualify.
        var minCheckboxSize = (int)Math.Ceiling(avgTokenSize * _minCheckboxMultiplier);
        var maxCheckboxSize = (int)Math.Ceiling(avgTokenSize * _maxCheckboxMultiplier);

        ExtendedBlob[] blobs;
        using (var erodedImage = _omrImage.GetBlackAndWhiteErodedImage())
        {
            // The max size bounds both width and height; the blob array is materialized before the
            // eroded Mat is disposed at the end of the block.
            blobs = GetBlobsWithShapeInfo(erodedImage, maxCheckboxSize, maxCheckboxSize).ToArray();
        }
        // Lazy pipeline: each blob's confidence is computed once and reused for both the threshold
        // and the result. IsChecked then samples _omrImage.Image, so evaluation must finish before
        // this detector is disposed.
        var rawCheckboxes = blobs.Where(b => LooksLikeCheckbox(b, minCheckboxSize, maxCheckboxSize))
                            .Select(b => (Confidence: ComputeCheckboxConfidence(b), Blob: b))
                            .Where(b => b.Confidence >= MinConfidence)
                            .Select(b => b.Blob.ToRawCheckbox(b.Confidence, IsChecked(b.Blob)));

        return SkewCheckboxes(rawCheckboxes, image).ToList();
    }

    IEnumerable<RawCheckbox> SkewCheckboxes(IEnumerable<RawCheckbox> checkboxes, Bitmap image)
    {
        if(!_skewAngle.HasValue)
        {
            foreach (var c in checkboxes)
                yield return c;
        }
        else
        {
            // Integer division: a 1001-pixel-wide image rotates about x = 500.
            var center = new PointF(image.Width / 2, image.Height / 2);
            using var rotationMatrix = new Matrix();
            // Inside an iterator, the using disposes the Matrix only when enumeration ends.
            rotationMatrix.RotateAt(-_skewAngle.Value, center);

            foreach (var c in checkboxes)
            {
                var poly = c.Polygon.Transform(rotationMatrix);
                // The box is recomputed from the rotated polygon, replacing the enlarged box set
                // by ToRawCheckbox.
                var box = poly.GetBoundingBox();

                yield return new RawCheckbox(c.IsChecked, box, poly, c.Confidence);
            }
        }
    }

    bool IsChecked(ExtendedBlob blob)
    {
        // The sampling cell is a tenth of the blob width in whole pixels, e.g. 34 → 3; blobs
        // narrower than 10 pixels give 0.
        var innerSquaresSize = blob.Rectangle.Width / 10;
        return OmrImageUtils.IsRectangleChecked(_omrImage.Image, blob, innerSquaresSize);
    }

    static bool CheckFillRate(ExtendedBlob blobWrapper)
    {
        // Quadrilaterals may be slightly emptier (0.75) than other shape types (0.8).
        var minFillRate = blobWrapper.ShapeType == InternalShapeType.Quadrilateral ? 0.75f : 0.8f;
        return blobWrapper.Fullness >= minFillRate;
    }

    static IEnumerable<ExtendedBlob> GetBlobsWithShapeInfo(Mat erodedImage, int maxBlobWidth, int maxBlobHeight)
    {
        // Only blobs with exactly four corner points and both sides strictly below the limits
        // survive.
        return BlobUtils.ExtractBlobsWithExtendedInfo(erodedImage)
            .Where(b => b.CornerPoints.Count == 4 && b.Rectangle.Width < maxBlobWidth && b.Rectangle.Height < maxBlobHeight);
    }

    /// <summary>
    /// The checks short-circuit in this order: shape, aspect ratio, size, fill.
    /// </summary>
    bool LooksLikeCheckbox(ExtendedBlob blob, int minCheckBoxSize, int maxCheckBoxSize) =>
            IsSquareish(blob) && IsDecentSize(blob, minCheckBoxSize, maxCheckBoxSize) && CheckFillRate(blob);

    bool IsSquareish(ExtendedBlob blob) => HasProperShape(blob) && HasProperAspectRatio(blob);

    static bool HasProperAspectRatio(ExtendedBlob blob)
    {
        var aspectRatio = GetAspectRatio(blob);
        // The width/height ratio must lie in (0.62, 1.38), so the tolerance is asymmetric: a 20×30
        // blob (0.667) passes while a 30×20 blob (1.5) fails.
        return Math.Abs(1.0 - aspectRatio) < 0.38f;
    }

    internal static float GetAspectRatio(ExtendedBlob blob)
    {
        return (float)blob.Rectangle.Width / blob.Rectangle.Height;
    }

    static bool HasProperShape(ExtendedBlob blob)
    {
        var isQuadrilateral = IsQuadrilateral(blob);

        bool IsQuadrilateral(ExtendedBlob b)
        {
            var type = b.PolygonType;
            var internalType = b.ShapeType;

            // Both classifications must agree: the polygon type must be one of the six four-sided
            // kinds and the shape type must be Quadrilateral, so Unknown fails here.
            var fourSidedPolygon = type == PolygonType.Rectangle ||
                type == PolygonType.Square ||
                type == PolygonType.Parallelogram ||
                type == PolygonType.Rhombus ||
                type == PolygonType.Trapezoid ||
                type == PolygonType.RightAngledTrapezoid;

            return fourSidedPolygon && internalType == InternalShapeType.Quadrilateral;
        }

        return isQuadrilateral;
    }

    internal static float ComputeCheckboxConfidence(ExtendedBlob blob)
    {
        var rect = blob.Rectangle;
        // Short side / long side × type penalty × fullness; e.g. a 20×22 Square with fullness 0.9
        // gives 0.909×1×0.9 ≈ 0.82. Types missing from the table score −1, which is below
        // MinConfidence.
        if (s_polygonTypePenalties.TryGetValue(blob.PolygonType, out var penalty))
            return (float)Math.Min(rect.Width, rect.Height) / Math.Max(rect.Width, rect.Height) * penalty * (float)blob.Fullness;
        return -1;
    }
    internal static bool IsDecentSize(ExtendedBlob blob, int minCheckBoxSize, int maxCheckBoxSize)
    {
        var w = blob.Rectangle.Width;
        var h = blob.Rectangle.Height;
        // Both bounds are exclusive for each side.
        return (w < maxCheckBoxSize && h < maxCheckBoxSize) &&
            (w > minCheckBoxSize && h > minCheckBoxSize);
    }

    /// <summary>
    /// Within DetectCheckboxes, HasProperShape rejects Unknown before confidence is computed, so
    /// that entry only matters to other callers such as the debug overlay.
    /// </summary>
    static readonly IDictionary<PolygonType, float> s_polygonTypePenalties = new Dictionary<PolygonType, float>() {
        [PolygonType.Square] = 1,
        [PolygonType.Rectangle] = 0.95f,
        [PolygonType.Parallelogram] = 0.9f,
        [PolygonType.Rhombus] = 0.85f,
        [PolygonType.Trapezoid] = 0.9f,
        [PolygonType.RightAngledTrapezoid] = 0.9f,
        [PolygonType.Unknown] = 0.8f
    };

    /// <summary>
    /// The bound is inclusive: exactly ±0.5 counts as small.
    /// </summary>
    static bool IsSmallSkewAngle(float skewAngle) => Math.Abs(skewAngle) <= 0.5f;
}
