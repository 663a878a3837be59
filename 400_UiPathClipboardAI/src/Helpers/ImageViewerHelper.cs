/*
 * Stateless geometry for an image viewer's open animation and its zoom and pan.
 * ComputeListItemRect finds the rectangle the whole window maps to around a source rectangle.
 * RectLerp and ComputeAnimationMatrices turn animation progress into content and image transforms.
 * ComputeZoomMatrix and AdjustMatrixOffset build zoom and drag transforms whose offsets
 * ClampOffset keeps in bounds.
 */
using System.Windows;
using System.Windows.Media;
using Matrix = System.Windows.Media.Matrix;

namespace UiPath.ClipboardAI.Helpers;

internal class ImageViewerHelper
{
    /// <summary>
    /// Shifts and grows sourceRect by the image holder's insets inside the content holder, scaled
    /// by sourceRect height over the fitted image height. Example: ratio 2, real area 800 wide,
    /// image 600 high gives 1200 &gt; 800, so the height becomes 400. A source 100 high then gives
    /// a scale of 0.25, and a 20-unit inset becomes 5.
    /// </summary>
    public static Rect ComputeListItemRect(
        Size imageSize,
        Rect imgHolderRect,
        Rect contentHolderRect,
        Rect windowRect,
        Rect sourceRect)
    {
        // Compute aspect ratio
        var ratio = imageSize.Width / imageSize.Height;

        // Horizontal and vertical offset for the window
        var winDeltaX = imgHolderRect.Left - contentHolderRect.Left;
        var winDeltaY = imgHolderRect.Top - contentHolderRect.Top;

        // Width and height difference between image and contentHolder
        var sizeDeltaX = contentHolderRect.Width - imgHolderRect.Width;
        var sizeDeltaY = contentHolderRect.Height - imgHolderRect.Height;

        // Computation of the real window rectangle
        var realWindowRect = new Rect(windowRect.Left + winDeltaX, windowRect.Top + winDeltaY,
            windowRect.Width - sizeDeltaX, windowRect.Height - sizeDeltaY);

        // Need to properly compute width and height
        var realWindowHeight = realWindowRect.Height;

        // imageSize.Height * ratio is the image width, so the height is refitted only when the
        // image is wider than the area. Otherwise the full area height is kept.
        if (imageSize.Height * ratio > realWindowRect.Width)
        {
            realWindowHeight = realWindowRect.Width / ratio;
        }

        // Scale difference between real window rect and window rect
        var scale = sourceRect.Height / realWindowHeight;

        // Effective list item rect
        return new Rect(
            sourceRect.Left - winDeltaX * scale,
            sourceRect.Top - winDeltaY * scale,
            sourceRect.Width + sizeDeltaX * scale,
            sourceRect.Height + sizeDeltaY * scale);
    }

    /// <summary>
    /// Per-edge linear blend: k = 0 gives r1, k = 1 gives r2.
    /// </summary>
    public static Rect RectLerp(Rect r1, Rect r2, double k)
    {
        return new Rect(
            r1.Left + (r2.Left - r1.Left) * k,
            r1.Top + (r2.Top - r1.Top) * k,
            r1.Width + (r2.Width - r1.Width) * k,
            r1.Height + (r2.Height - r1.Height) * k);
    }

    /// <summary>
    /// ratio is the animation progress passed to RectLerp. The content is scaled on each axis to
    /// the blended rectangle, and the image matrix cancels the axis difference horizontally and
    /// centres it. Example: scale 0.5 and scaleV 0.25 give image M11 0.5, which shifts a 400-wide
    /// image by 100.
    /// </summary>
    public static void ComputeAnimationMatrices(
        double imageWidth,
        Rect listItemRect,
        Rect windowRect,
        double ratio,
        out Matrix contentMatrix,
        out Matrix imageMatrix)
    {
        var iLocRect = RectLerp(listItemRect, windowRect, ratio);
        var scale = iLocRect.Width / windowRect.Width;
        var scaleV = iLocRect.Height / windowRect.Height;

        contentMatrix = Matrix.Identity;
        contentMatrix.M11 = scale;
        contentMatrix.M22 = scaleV;
        contentMatrix.OffsetX = iLocRect.Left - windowRect.Left;
        contentMatrix.OffsetY = iLocRect.Top - windowRect.Top;

        imageMatrix = Matrix.Identity;
        imageMatrix.M11 = scaleV / scale;
        imageMatrix.OffsetX = imageWidth * (1d - imageMatrix.M11) / 2d;
    }

    /// <summary>
    /// Limits a pan offset. If the scaled image is larger than the parent, the offset stays between
    /// growToMax and growToZero, so its edges cannot come inside the parent. If it is smaller, the
    /// image stays wholly inside. Example: original 100, parent 100, scaled 200 gives a range of
    /// -100 to 0.
    /// </summary>
    public static double ClampOffset(double offset, double parentSize, double originalSize, double scaledSize)
    {
        if (scaledSize > parentSize)
        {
            var growToZero = (originalSize - parentSize) / 2d;
            var growToMax = growToZero - (scaledSize - parentSize);

            offset = Math.Min(Math.Max(offset, growToMax), growToZero);
        }
        else
        {
            var growToZero = (originalSize - parentSize) / 2d;
            var growToMax = growToZero + parentSize - scaledSize;

            offset = Math.Min(Math.Max(offset, growToZero), growToMax);
        }

        return offset;
    }

    public static Matrix ComputeZoomMatrix(
        double scale,
        Point currentOffset,
        double relativeScale,
        Point relativePivot,
        Size imageSize,
        Size holderSize)
    {
        // Zoom builds on the current scale and never drops below 1.
        var newScale = scale * relativeScale;

        newScale = newScale > 1d ? newScale : 1d;

        var imWidth = imageSize.Width;
        var imHeight = imageSize.Height;
        var imWidthScaled = imWidth * newScale;
        var imHeightScaled = imHeight * newScale;

        var holderWidth = holderSize.Width;
        var holderHeight = holderSize.Height;

        // The offset changes by pivot × (old scale − new scale), which keeps the pivot point still
        // before clamping. Example: pivot 50, zooming from scale 1 to 2, shifts the offset by −50.
        var oldTranslate = relativePivot.X * newScale;
        var oldTranslateV = relativePivot.Y * newScale;

        var normalTranslate = relativePivot.X * scale;
        var normalTranslateV = relativePivot.Y * scale;
        var diffTranslate = normalTranslate - oldTranslate;
        var diffTranslateV = normalTranslateV - oldTranslateV;

        var matrix = Matrix.Identity;

        matrix.M11 = newScale;
        matrix.M22 = newScale;
        matrix.OffsetX = ClampOffset(currentOffset.X + diffTranslate, holderWidth, imWidth, imWidthScaled);
        matrix.OffsetY = ClampOffset(currentOffset.Y + diffTranslateV, holderHeight, imHeight, imHeightScaled);

        return matrix;
    }

    public static void AdjustMatrixOffset(
        ref Matrix matrix,
        Point currentPoint,
        Point startPoint,
        Point startOffset,
        Size imageSize,
        Size holderSize)
    {
        // The drag distance is measured from the start point and added to the offset at drag
        // start, not added up per move. Both axes use M11 as the scale.
        var offsetX = currentPoint.X - startPoint.X;
        var offsetY = currentPoint.Y - startPoint.Y;

        var imWidth = imageSize.Width;
        var imHeight = imageSize.Height;
        var imWidthScaled = imWidth * matrix.M11;
        var imHeightScaled = imHeight * matrix.M11;

        var holderWidth = holderSize.Width;
        var holderHeight = holderSize.Height;

        matrix.OffsetX = ClampOffset(startOffset.X + offsetX, holderWidth, imWidth, imWidthScaled);
        matrix.OffsetY = ClampOffset(startOffset.Y + offsetY, holderHeight, imHeight, imHeightScaled);
    }
}
