/*
 * Prepares a small image crop for single-checkbox detection and produces a transformed copy in
 * which a checkbox is expected to stand alone. The constructor grayscales, thresholds and
 * gap-closes the input into Image; GetTransformedImage then fills blobs, inverts and erodes a
 * fresh copy until at most one blob remains. Image stays unmodified so callers can sample original
 * pixels from it.
 */
using System;
using System.Drawing;
using AForge.Imaging;
using AForge.Imaging.Filters;

namespace UiPath.TorvaVio.OCR.OMR
{
    internal sealed class OmrShredImage: IDisposable
    {
        #pragma warning disable 169,414
        private int _debug;
        #pragma warning restore 169,414
        /// <summary>
        /// Erosion stops after five passes even if several blobs remain; the zero minimum never
        /// forces extra passes.
        /// </summary>
        private const int MaxErosionAmount = 5;
        private const int MinErosionAmount = 0;
 
        public Bitmap Image { get; }

        public OmrShredImage(Bitmap image)
        {
            Image = Preprocess(image);
        }

        public void Dispose()
        {
            Image?.Dispose();
        }

        /// <summary>
        /// Returns a new bitmap the caller must dispose; on failure the partial result is disposed
        /// before rethrowing.
        /// </summary>
        public Bitmap GetTransformedImage()
        {
            Bitmap bitmap = null;

            try
            {
                bitmap = Fill(Image);

                new Invert().ApplyInPlace(bitmap);

                var attempt = 0;
                var numberOfBlobs = GetNumberOfBlobs(bitmap);
                
                // Each pass erodes once and recounts, so the loop ends as soon as one or zero
                // blobs are left.
                while ((numberOfBlobs > 1 || attempt < MinErosionAmount) && attempt < MaxErosionAmount)
                {
                    new BinaryErosion3x3().ApplyInPlace(bitmap);

                    attempt++;
                    numberOfBlobs = GetNumberOfBlobs(bitmap);
                }

                return bitmap;
            }
            catch (Exception)
            {
                bitmap?.Dispose();
                throw;
            }
        }

        private static int GetNumberOfBlobs(Bitmap bitmap)
        {
            var blobCounter = new BlobCounter();

            blobCounter.ProcessImage(bitmap);

            var blobs = blobCounter.GetObjectsInformation();
            return blobs.Length;
        }

        /// <summary>
        /// Limits of one pixel below the image size filter out a blob spanning the whole width or
        /// height, so such a frame is not painted solid.
        /// </summary>
        private static Bitmap Fill(Bitmap bitmap)
        {
            var blobCounter = new BlobCounter()
            {
                FilterBlobs = true,
                MaxWidth = bitmap.Width - 1,
                MaxHeight = bitmap.Height - 1,
            };

            blobCounter.ProcessImage(bitmap);

            var blobs = blobCounter.GetObjectsInformation();

            return OmrImageUtils.Fill(bitmap, blobs, blobCounter.ObjectLabels);
        }

        /// <summary>
        /// Same steps as OmrImage preprocessing but without any rotation; the result is a new
        /// bitmap owned by this object.
        /// </summary>
        private Bitmap Preprocess(Bitmap bitmap)
        {
            Bitmap toReturn = null;

            try
            {
                toReturn = new Grayscale(0.2125, 0.7154, 0.0721).Apply(bitmap);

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
    }
}
