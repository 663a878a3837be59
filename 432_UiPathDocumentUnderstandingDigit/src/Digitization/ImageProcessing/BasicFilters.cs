/*
 * Binarizes, inverts and applies single-step morphology to images, given either as GDI+ bitmaps or
 * as OpenCV Mats. The Bitmap inversion goes through OpenCVUtils.InPlaceOpenCVProcessing, so OpenCV
 * writes straight into the locked bitmap pixels. The Mat overloads work on the Mat directly. The
 * thresholding methods return a new single-channel image that the caller owns.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    internal static class BasicFilters
    {
        /// <summary>
        /// Inverts the image colors, black becomes white and vice-versa 
        /// </summary>
        public static void InvertInPlace(Bitmap image)
        {
            // Only 8bpp indexed bitmaps are accepted, which matches the precondition of
            // InPlaceOpenCVProcessing. BitwiseNot maps each byte v to 255 - v, so 0 becomes 255
            // and 200 becomes 55.
            Check.Condition(
                image.PixelFormat == PixelFormat.Format8bppIndexed,
                "Expected a 8bpp black and white image");

            OpenCVUtils.InPlaceOpenCVProcessing(image,
                cvImage => CvInvoke.BitwiseNot(cvImage, cvImage));
        }

        /// <summary>
        /// Inverts the image colors, black becomes white and vice-versa 
        /// </summary>
        public static void InvertInPlace(Mat image)
        {
            CvInvoke.BitwiseNot(image, image);
        }

        /// <summary>
        /// A null kernel gives OpenCV's default 3x3 neighbourhood, centred by the (-1, -1) anchor.
        /// The constant border is zero, so bright pixels on the image edge turn dark after one
        /// erosion.
        /// </summary>
        public static void ErodeInPlace(Mat image)
        {
            // This could either erode or dilate depending on whether blob in black or white
            CvInvoke.Erode(image, image, null, new Point(-1, -1), iterations: 1,
                borderType: BorderType.Constant,
                borderValue: new MCvScalar());
        }

        /// <summary>
        /// For dilation the zero border never wins the neighbourhood maximum, so the image edges
        /// are left as they are.
        /// </summary>
        public static void DilateInPlace(Mat image)
        {
            // This could either erode or dilate depending on whether blob in black or white
            CvInvoke.Dilate(image, image, null, new Point(-1, -1), iterations: 1,
                borderType: BorderType.Constant,
                borderValue: new MCvScalar());
        }

        public static Bitmap MakeBlackAndWhiteImageWithFixedThreshold(Bitmap image, int threshold = 128)
        {
            using (Mat bitmapMat = image.ToMat())
            using (Mat result = new Mat(bitmapMat.Size, DepthType.Default, 1))
            {
                CvInvoke.CvtColor(bitmapMat, result, Emgu.CV.CvEnum.ColorConversion.Rgb2Gray);
                // A binary threshold sets values above the threshold to 255 and the rest to 0.
                // With 128, a gray of 128 ends black and 129 ends white.
                CvInvoke.Threshold(result, result, threshold, 255, Emgu.CV.CvEnum.ThresholdType.Binary);
                return result.ToBitmap(false);
            }
        }
        
        public static Mat MakeBlackAndWhiteImageWithFixedThreshold(Mat image, int threshold = 128)
        {
            // The caller owns the returned Mat. If either OpenCV call throws, the Mat is disposed
            // before the exception is rethrown.
            Mat result = new Mat(image.Size, DepthType.Default, 1);
            try
            {
                CvInvoke.CvtColor(image, result, Emgu.CV.CvEnum.ColorConversion.Rgb2Gray);
                CvInvoke.Threshold(result, result, threshold, 255, Emgu.CV.CvEnum.ThresholdType.Binary);
                return result;
            }
            catch
            {
                result?.Dispose();
                throw;
            }
        }
    }
}
