/*
 * Bridges GDI+ bitmaps and Emgu CV. It lets an OpenCV action edit an 8bpp bitmap's pixels in
 * place, and it tests whether a Mat is single-channel 8-bit.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.Structure;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    internal static class OpenCVUtils
    {
        public static void InPlaceOpenCVProcessing(
            Bitmap image,
            Action<Image<Gray, byte>> openCVAction)
        {
            Check.Condition(
                image.PixelFormat == PixelFormat.Format8bppIndexed,
                "Expected a 8bpp grayscale image");

            var imageData =
                image.LockBits(
                    new Rectangle(0, 0, image.Width, image.Height),
                    ImageLockMode.ReadWrite,
                    image.PixelFormat);

            try
            {
                // The Emgu image wraps the locked buffer using its stride and Scan0 pointer, so
                // the action writes directly into the bitmap. It is disposed before UnlockBits, so
                // no view of the buffer outlives the lock.
                using (var cvImage = new Image<Gray, byte>(
                    imageData.Width,
                    imageData.Height,
                    imageData.Stride,
                    imageData.Scan0))
                {
                    openCVAction(cvImage);
                }
            }
            finally
            {
                image.UnlockBits(imageData);
            }
        }

        /// <summary>
        /// Both signed and unsigned 8-bit depths count as grayscale.
        /// </summary>
        public static bool IsGrayscale(this Mat mat) =>
            mat.NumberOfChannels == 1 &&
            (mat.Depth == Emgu.CV.CvEnum.DepthType.Cv8U || mat.Depth == Emgu.CV.CvEnum.DepthType.Cv8S);
    }
}
