/*
 * Turns a bitmap of optical-mark content into a binary Mat, then produces eroded copies of it
 * whose blobs are counted. The constructor runs Preprocess, which converts to grayscale,
 * auto-thresholds with the range 30 to 200, converts to a single-channel Mat and applies a
 * hit-and-miss step. GetTransformedImage clones that Mat, inverts it, fills between label
 * boundaries and erodes until one blob remains or the erosion limit is reached. The instance owns
 * Image and disposes it; each transformed copy belongs to the caller.
 */
using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;

namespace UiPath.TorvaVio.OCR.OMR
{
    /// <summary>
    /// Handles the conversion of original images to ones that OCR engines can actually parse,
    /// specifically the blobs are eroded such that no gaps remain between them.
    /// <see cref="GetTransformedImage"/> for details.
    /// </summary>
    internal sealed class OmrShredImage : IDisposable
    {
        private const int MaxErosionAmount = 5;

        /// If we have more than one blobs to identify than assume there is some noise
        /// Erode more to connect the parts together and try again
        private const int MinErosionAmount = 2;
        public Mat Image { get; }
        /// <summary>
        /// A shared counter that numbers debug images across Preprocess and every
        /// GetTransformedImage call.
        /// </summary>
        private int _debug = 0;
        private readonly string _correlationId; // Just used for debugging purposes
        public OmrShredImage(Bitmap image, string correlationId)
        {
            // _correlationId is still null while Preprocess runs, so the debug file names written
            // there carry no id prefix.
            Image = Preprocess(image);
            _correlationId = correlationId;
        }

        public void Dispose()
        {
            Image?.Dispose();
        }

        public Mat GetTransformedImage()
        {
            // Working on a clone leaves Image unchanged, so the transform can be run again.
            var result = Image.Clone();
            try
            {
                ImageDebugHelper.Draw(result, ref _debug, "OMR1_trans.1.preinvert", _correlationId);
                BasicFilters.InvertInPlace(result);
                ImageDebugHelper.Draw(result, ref _debug, "OMR1_trans.2.invert", _correlationId);
                Fill(result);
                ImageDebugHelper.Draw(result, ref _debug, "OMR1_trans.3.fill", _correlationId);

                int i = 0;

                var blobsCount = GetNumberOfBlobs(result);

                // Erosion runs at least twice and at most five times, stopping early once the blob
                // count is one or less. Example: one blob from the start gives exactly two
                // erosions, and zero blobs also gives two. A count that stays at three gives five
                // erosions, and the result still has three blobs.
                while ((blobsCount > 1 || i < MinErosionAmount) && i < MaxErosionAmount)
                {
                    BasicFilters.ErodeInPlace(result);
                    ImageDebugHelper.Draw(result, ref _debug, $"OMR1_trans.{4+i}.blob", _correlationId);
                    i++;
                    blobsCount = GetNumberOfBlobs(result);
                }

                return result;
            }
            catch
            {
                result?.Dispose();
                throw;
            }
        }

        private static int GetNumberOfBlobs(Mat image)
        {
            var blobs = BlobUtils.ExtractBasicBlobs(image);
            return blobs.Length;
        }

        private static void Fill(Mat image)
        {
            var blobs = BlobUtils.ExtractBlobs(image);
            OmrImageUtils.FillBetweenLabelBoundaries(image, blobs);
        }

        private Mat Preprocess(Bitmap bitmap)
        {
            ImageDebugHelper.Draw(bitmap, ref _debug, "OMR0_prep.1.base", _correlationId);
            using (var grayscale = GrayscaleFilter.Apply(bitmap))
            {
                ThresholdFilter.AutoThreshold(grayscale, 30, 200);
                ImageDebugHelper.Draw(grayscale, ref _debug, "OMR0_prep.2.autothreshold", _correlationId);
                // This Mat is disposed on failure; on success ownership passes to Image.
                var grayscaleCv = new Mat(bitmap.Size, DepthType.Default, 1);
                try
                {
                    using (var rgbBw = grayscale.ToMat())
                    {
                        // Converting from RGB reduces the Mat made from the bitmap to a single
                        // channel.
                        CvInvoke.CvtColor(rgbBw, grayscaleCv, ColorConversion.Rgb2Gray);
                    }
                    ImageDebugHelper.Draw(grayscaleCv, ref _debug, "OMR0_prep.3.grayscalecv", _correlationId);
                    OmrImageUtils.ApplyHitAndMiss(grayscaleCv);
                    ImageDebugHelper.Draw(grayscaleCv, ref _debug, "OMR0_prep.4.after_hitandmiss", _correlationId);
                    return grayscaleCv;
                }
                catch
                {
                    grayscaleCv?.Dispose();
                    throw;
                }
            }
        }
    }
}
