/*
 * Holds the binarized page image used for checkbox detection and derives an eroded copy in which
 * checkbox borders stand out. Construction rotates the bitmap by the negated skew, thresholds it
 * at 200 and applies a hit-and-miss pass. It then records this image's blobs and their average
 * width and height, which later control how far the erosion loop goes. GetBlackAndWhiteErodedImage
 * returns a new Mat that the caller must dispose. Image stays owned by this object and is released
 * by Dispose.
 */
using System;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Util;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

using InputArray = Emgu.CV.IInputArray;
using OutputArray = Emgu.CV.IOutputArray;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;
internal sealed class OmrImage : IDisposable
{
    int _debug;
    readonly double _averageBlobHeightOriginalImage;
    readonly double _averageBlobWidthOriginalImage;
    readonly Blob[] _blobsOfOriginalImage;
    readonly string _correlationId;
    internal Mat Image { get; private set; }

    internal OmrImage (Bitmap image, float? skewAngle, string correlationId)
    {
        // These values act as maximum blob sizes: min(150, half the dimension), e.g. 1000×1400 →
        // 150×150 and 200×240 → 100×120.
        var minImageHeight = Math.Min(150, image.Height / 2);
        var minImageWidth = Math.Min(150, image.Width / 2);

        _correlationId = correlationId;

        Image = PreProcess(image, skewAngle);
        _averageBlobHeightOriginalImage = 0;
        _averageBlobWidthOriginalImage = 0;
        _blobsOfOriginalImage = GetBlobsFromImage(Image, minImageWidth, minImageHeight);
        // With no blobs, both averages stay 0.
        if (_blobsOfOriginalImage.Length != 0)
        {
            foreach (var blob in _blobsOfOriginalImage)
            {
                _averageBlobHeightOriginalImage += blob.Rectangle.Height;
                _averageBlobWidthOriginalImage += blob.Rectangle.Width;
            }

            _averageBlobHeightOriginalImage /= _blobsOfOriginalImage.Length;
            _averageBlobWidthOriginalImage /= _blobsOfOriginalImage.Length;
        }
    }

    internal Mat GetBlackAndWhiteErodedImage()
    {
        // Works on a clone so Image keeps the unmodified binarized page for later checked-state
        // sampling.
        var erodedImage = Image.Clone();

        try
        {
            OmrImageUtils.FillOnlyOverLabels(erodedImage, _blobsOfOriginalImage);
            // after filling over the labels, the checkbox itself will be filled,
            // so invert the image to make sure the checkbox borders are white and everything else is black
            BasicFilters.InvertInPlace(erodedImage);
            PerformMultipleErosionInPlace(erodedImage);

            return erodedImage;
        }
        catch
        {
            // On failure the clone is disposed and the exception rethrown; on success the caller
            // owns the returned Mat.
            erodedImage?.Dispose();
            throw;
        }
    }

    void PerformMultipleErosionInPlace(Mat image)
    {
        // At most five erosions run, and the loop also ends without dilation once either average
        // falls to a third of the original or below. With no original blobs, the size bounds are 0
        // and no eroded blob passes. Both averages are then 0/0 = NaN, every comparison is false,
        // and exactly one erosion runs.
        uint counter = 0;
        double avgBlobHeightRatio;
        double avgBlobWidthRatio;
        do
        {
            BasicFilters.ErodeInPlace(image);
            // Blobs over ten times the original average size are ignored. Each average divides the
            // summed size by the larger of the two blob counts, so fragmentation into many pieces
            // also lowers it.
            var blobsOfTheErodedImage = GetBasicBlobsFromImage(image, (int)(_averageBlobWidthOriginalImage * 10), (int)(_averageBlobHeightOriginalImage * 10));
            avgBlobHeightRatio = (double)blobsOfTheErodedImage.Sum(b => b.Rectangle.Height) / Math.Max(_blobsOfOriginalImage.Length, blobsOfTheErodedImage.Length);
            avgBlobWidthRatio = (double)blobsOfTheErodedImage.Sum(b => b.Rectangle.Width) / Math.Max(_blobsOfOriginalImage.Length, blobsOfTheErodedImage.Length);
            counter++;

            // Erosion went too far, so one dilation undoes a step and the loop ends; e.g. an
            // original average height of 12 and an eroded average of 2 gives 11 < 12, so it
            // dilates and stops.
            if (avgBlobHeightRatio * 5.5 < _averageBlobHeightOriginalImage)
            {
                BasicFilters.DilateInPlace(image);
                break;
            }

            // The same rollback applies when width shrank below a quarter and height below 1/4.5
            // of the original.
            if (avgBlobWidthRatio * 4 < _averageBlobWidthOriginalImage &&
                avgBlobHeightRatio * 4.5 < _averageBlobHeightOriginalImage)
            {
                BasicFilters.DilateInPlace(image);
                break;
            }
        } while (counter < 5 && (avgBlobWidthRatio * 3 > _averageBlobWidthOriginalImage &&
                                avgBlobHeightRatio * 3 > _averageBlobHeightOriginalImage));
    }

    static BasicBlob[] GetBasicBlobsFromImage(Mat image, int maxWidth, int maxHeight)
    {
        return BlobUtils.ExtractBasicBlobs(image)
            .Where(b => b.Rectangle.Width < maxWidth && b.Rectangle.Height < maxHeight)
            .ToArray();
    }

    static Blob[] GetBlobsFromImage(Mat image, int maxWidth, int maxHeight)
    {
        return BlobUtils.ExtractBlobs(image)
            .Where(b => b.Rectangle.Width < maxWidth && b.Rectangle.Height < maxHeight)
            .ToArray();
    }

    Mat PreProcess(Bitmap bitmap, float? skewAngle)
    {
        Mat blackAndWhiteImage = null;

        try {
            // The Mat converted from the bitmap is disposed at the end of the block; only the
            // thresholded result is kept.
            using (var image = bitmap.ToMat())
            {
                // Rotation comes before thresholding, so the binary image is already deskewed.
                if (skewAngle != null)
                    TransformationFilters.RotateImageInPlace(image, -skewAngle.Value);

                // we need a hard threshold otherwise we will find noise structures inside
                // checkbox borders when the contrast is low
                blackAndWhiteImage = BasicFilters.MakeBlackAndWhiteImageWithFixedThreshold(image, 200);
            }

            // Hit-and-miss runs in place on the binary image before it becomes Image.
            OmrImageUtils.ApplyHitAndMiss(blackAndWhiteImage);
            return blackAndWhiteImage;
        }
        catch(Exception)
        {
            // On any failure the partly built result is released and the exception rethrown.
            blackAndWhiteImage?.Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    void Dispose(bool disposing)
    {
        // Setting Image to null makes repeated Dispose calls no-ops; the finalizer passes false
        // and leaves the Mat alone.
        if (disposing && Image != null)
        {
            Image.Dispose();
            Image = null;
        }
    }

    ~OmrImage()
    {
        Dispose(false);
    }
}
