/*
 * Turns a page bitmap into a grayscale, optionally deskewed, binarized image and measures its ink
 * blobs, so that GetBlackAndWhiteErodedImage can later build a filled, inverted and eroded copy.
 * The constructor preprocesses the input, registers the preprocessed bitmap's size as GC memory
 * pressure, then counts blobs once and keeps their array, per-pixel labels and average width and
 * height. Those stored values drive both the blob filling in OmrImageUtils and the stop rules of
 * the erosion loop. Dispose and the finalizer both release the memory pressure, but only Dispose
 * frees the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using AForge.Imaging;
using AForge.Imaging.Filters;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.OCR.OMR
{
    internal sealed class OmrImage : IDisposable
    {
        #pragma warning disable 169,414
        private int _debug;
        #pragma warning restore 169,414
        /// <summary>
        /// Blobs from the constructor's single counting pass over the preprocessed image; Fill
        /// paints exactly these blobs.
        /// </summary>
        private readonly Blob[] _blobsOfOriginalImage;
        /// <summary>
        /// Per-pixel blob labels from the same pass, laid out row by row, so Fill can tell which
        /// pixels inside a bounding rectangle belong to which blob.
        /// </summary>
        private readonly int[] _blobObjectLabels;
        /// <summary>
        /// Bytes reported to GC.AddMemoryPressure; zero means nothing is registered, so the
        /// matching removal happens at most once.
        /// </summary>
        private long _imageSizeInBytes;

        #region Properties
        internal double AverageBlobHeightOriginalImage { get; }
        internal double AverageBlobWidthOriginalImage { get; }
        internal Bitmap Image { get; private set; }
        #endregion

        internal OmrImage(Bitmap image, float knownSkewAngle, bool isSmallSkewAngle)
        {
            // Blobs wider or taller than half the image, capped at 150 pixels, are filtered out: a
            // 1000x200 page gives maxWidth 150 and maxHeight 100.
            var maxHeight = Math.Min(150, image.Height / 2);
            var maxWidth = Math.Min(150, image.Width / 2);

            Image = PreProcess(image, knownSkewAngle, isSmallSkewAngle);
            // Must follow the assignment of Image, because the registered size is computed from
            // the preprocessed bitmap, not from the input.
            AddMemoryPressure();

            _blobsOfOriginalImage = GetBlobsFromImage(Image, maxWidth, maxHeight, out _blobObjectLabels);
            AverageBlobHeightOriginalImage = 0;
            AverageBlobWidthOriginalImage = 0;

            // With no blobs the averages stay 0, which the erosion loop's comparisons then work
            // against.
            if (_blobsOfOriginalImage.Length > 0)
            {
                foreach (var blob in _blobsOfOriginalImage)
                {
                    AverageBlobHeightOriginalImage += blob.Rectangle.Height;
                    AverageBlobWidthOriginalImage += blob.Rectangle.Width;
                }

                AverageBlobHeightOriginalImage /= _blobsOfOriginalImage.Length;
                AverageBlobWidthOriginalImage /= _blobsOfOriginalImage.Length;
            }
        }

        /// <summary>
        /// Returns a new bitmap the caller owns and must dispose; Image itself is left unchanged.
        /// If inverting or eroding throws, the partly built copy is disposed before the exception
        /// is rethrown.
        /// </summary>
        internal Bitmap GetBlackAndWhiteErodedImage()
        {
            var filledImage = OmrImageUtils.Fill(Image, _blobsOfOriginalImage, _blobObjectLabels);

            try
            {
                new Invert().ApplyInPlace(filledImage);
                PerformMultipleErosionInPlace(filledImage);
                return filledImage;
            }
            catch
            {
                filledImage?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Erodes in place, at most four times, and after each pass compares the eroded blobs'
        /// average size with the original averages. For example, an original average height of 20
        /// and an eroded average of 3 gives 3 * 5.5 = 16.5 &lt; 20, so one dilation undoes the last
        /// erosion step and the loop ends.
        /// </summary>
        private void PerformMultipleErosionInPlace(Bitmap imageToErode)
        {
            double AverageBlobHeightEroded;
            double AverageBlobsWidthEroded;
            int attempt = 0;

            while (true)
            {
                new BinaryErosion3x3().ApplyInPlace(imageToErode);
                // The size limit here is ten times the original averages, so after erosion only
                // blobs of an extreme size are dropped.
                var erode = GetBlobsFromImage(imageToErode, (int)(AverageBlobWidthOriginalImage * 10.0), (int)(AverageBlobHeightOriginalImage * 10.0));

                // Dividing by the larger of the two counts means blobs that erosion wiped out
                // entirely pull the eroded average down.
                AverageBlobHeightEroded = ((double)erode.Sum(b => b.Rectangle.Height)) / Math.Max(_blobsOfOriginalImage.Length, erode.Length);
                AverageBlobsWidthEroded = ((double)erode.Sum(b => b.Rectangle.Width)) / Math.Max(_blobsOfOriginalImage.Length, erode.Length);

                attempt++;

                if (AverageBlobHeightEroded * 5.5 < AverageBlobHeightOriginalImage)
                {
                    new BinaryDilatation3x3().ApplyInPlace(imageToErode);

                    break;
                }

                // Stops with a dilation when width has shrunk more than fourfold and height more
                // than 4.5-fold at the same time.
                if (AverageBlobsWidthEroded * 4.0 < AverageBlobWidthOriginalImage && AverageBlobHeightEroded * 4.5 < AverageBlobHeightOriginalImage)
                {
                    new BinaryDilatation3x3().ApplyInPlace(imageToErode);

                    break;
                }

                // Stops without a dilation after the fourth pass, or once either dimension has
                // shrunk to a third or less.
                if (attempt >= 4 || AverageBlobsWidthEroded * 3.0 <= AverageBlobWidthOriginalImage || AverageBlobHeightEroded * 3.0 <= AverageBlobHeightOriginalImage)
                    break;
            }
        }

        private static Blob[] GetBlobsFromImage(Bitmap bitmap, int maxWidth, int maxHeight)
        {
            return GetBlobsFromImage(bitmap, maxWidth, maxHeight, out BlobCounter _);
        }

        private static Blob[] GetBlobsFromImage(Bitmap bitmap, int maxWidth, int maxHeight, out int[] blobObjectLabels)
        {
            var blobs = GetBlobsFromImage(bitmap, maxWidth, maxHeight, out BlobCounter blobCounter);

            blobObjectLabels = blobCounter.ObjectLabels;

            return blobs;
        }

        /// <summary>
        /// The BlobCounter is handed back so the callers above can read its ObjectLabels or throw
        /// it away.
        /// </summary>
        internal static Blob[] GetBlobsFromImage(Bitmap bitmap, int maxWidth, int maxHeight, out BlobCounter blobCounter)
        {
            blobCounter = new BlobCounter
            {
                FilterBlobs = true,
                MaxWidth = maxWidth,
                MaxHeight = maxHeight
            };

            blobCounter.ProcessImage(bitmap);

            return blobCounter.GetObjectsInformation();
        }

        /// <summary>
        /// Output is a new bitmap; the input is never modified. Rotation by the negated skew angle
        /// runs only when the skew is not small, then pixels are thresholded at 200 and one-pixel
        /// gaps are closed.
        /// </summary>
        private Bitmap PreProcess(Bitmap bitmap, float skewAngle, bool isSmallSkewAngle)
        {
            Bitmap toReturn = null;

            try
            {
                toReturn = new Grayscale(0.2125, 0.7154, 0.0721).Apply(bitmap);
                if (!isSmallSkewAngle)
                {
                    // keepSize true keeps the original dimensions, and uncovered corners become
                    // white so they read as background after thresholding.
                    var rotated = new RotateBicubic(-skewAngle, true) { FillColor = Color.White }.Apply(toReturn);

                    toReturn.Dispose();
                    toReturn = rotated;
                }

                new Threshold(200).ApplyInPlace(toReturn);

                OmrImageUtils.ApplyHitAndMiss(toReturn);

                return toReturn;
            }
            catch (Exception)
            {
                toReturn?.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// From the finalizer (disposing false) the bitmap is not touched; only the memory-pressure
        /// bookkeeping runs.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && Image != null)
            {
                Image.Dispose();
                Image = null;
            }

            RemoveMemoryPressure();
        }

        private void RemoveMemoryPressure()
        {
            if (_imageSizeInBytes <= 0L) return;

            GC.RemoveMemoryPressure(_imageSizeInBytes);
            _imageSizeInBytes = 0;
        }

        private void AddMemoryPressure()
        {
            _imageSizeInBytes = GetImageSizeInBytes(Image);

            if (_imageSizeInBytes > 0L)
            {
                GC.AddMemoryPressure(_imageSizeInBytes);
            }
        }

        private static long GetImageSizeInBytes(Bitmap image)
        {
            if (image == null)
                return 0;
            var bitsPerPixel = System.Drawing.Image.GetPixelFormatSize(image.PixelFormat);
            // Rounds partial bytes up: a 1001x1 image at 1 bit per pixel gives ceil(1001 / 8) =
            // 126 bytes, and 1000x800 at 8 bits gives 800000.
            return (long) Math.Ceiling((long) image.Width * image.Height * bitsPerPixel / 8d);
        }

        ~OmrImage()
        {
            Dispose(false);
        }
    }
}
