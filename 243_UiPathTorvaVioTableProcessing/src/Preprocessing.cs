/*
 * Prepares one table area for histogram analysis: it converts the whole image to grayscale, undoes
 * the detected skew, crops to the area and binarizes the crop. Each step replaces the working
 * bitmap and disposes the one it came from, so only the returned crop stays alive, and the caller
 * owns it.
 */
using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;
using UiPath.TorvaVio.TableProcessing.Rows;
using UiPath.TorvaVio.ImageProcessing.HistogramProcessing;
using UiPath.TorvaVio.ImageProcessing;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System;

namespace UiPath.TorvaVio.TableProcessing
{
    internal static class Preprocessing
    {
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Image is passed for caller to dispose.")]
        public static Bitmap CropAndPreprocess(ImageData image, Rectangle tableArea)
        {
            Bitmap bitmap = Grayscale.CommonAlgorithms.BT709.Apply(image.Bitmap);

            try
            {
                if (TryDeskew(bitmap, image.SkewAngle, out Bitmap rotated))
                {
                    bitmap.Dispose();
                    bitmap = rotated;
                }

                // The using disposes the full-size bitmap once the crop has been taken.
                using (var initialBitmap = bitmap)
                {
                    Crop crop = new Crop(tableArea);
                    bitmap = crop.Apply(initialBitmap);
                }

                new SISThreshold().ApplyInPlace(bitmap);

                return bitmap;
            }
            catch
            {
                // Frees whichever bitmap was current when a step failed, then lets the exception
                // continue.
                bitmap.Dispose();
                throw;
            }
        }

        private static bool TryDeskew(Bitmap image, float skewAngle, out Bitmap rotated)
        {
            const double ThresholdToTriggerDeskewing = 0.1;
            if (Math.Abs(skewAngle) >= ThresholdToTriggerDeskewing)
            {
                // keepSize keeps the rotated image at its original dimensions, so tableArea
                // coordinates still refer to the same frame; white fills the uncovered corners.
                RotateBicubic rotation = new RotateBicubic(-skewAngle, keepSize: true)
                {
                    FillColor = Color.White
                };

                rotated = rotation.Apply(image);

                return true;
            }

            rotated = null;
            return false;
        }
    }
}
