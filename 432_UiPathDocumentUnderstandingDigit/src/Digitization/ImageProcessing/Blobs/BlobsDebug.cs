/*
 * Writes debug images of contours and matrices to disk as PNG files named with a shared two-digit
 * running counter, so the saves sort in call order. Each method is compiled in only for DEBUG
 * builds and returns at once when DebugPath is null or empty.
 */
using System.Diagnostics;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal class BlobsDebug
    {
        private const string DebugPath = null;

        /// <summary>
        /// Shared by all methods and incremented after each save; the :00 format gives 00, 01, 02
        /// and simply grows to three digits past 99.
        /// </summary>
        private static int s_debugIndex;

        [Conditional("DEBUG")]
        public static void DrawContour(System.Drawing.Bitmap bitmap, VectorOfPoint contour, string fileName)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            using (var mat = Mat.Zeros(bitmap.Height, bitmap.Width, DepthType.Cv8U, 1))
            {
                using (var contours = new VectorOfVectorOfPoint(contour))
                {
                    // Index -1 draws every contour in the vector, in white (255) on the black
                    // single-channel canvas sized like the bitmap.
                    CvInvoke.DrawContours(mat, contours, -1, new MCvScalar(255));

                    mat.Save($"{DebugPath}{s_debugIndex++:00}.{fileName}.png");
                }
            }
        }

        [Conditional("DEBUG")]
        public static void DrawContour(Mat image, VectorOfPoint contour, string fileName)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            using (var bitmap = image.ToBitmap())
            {

            }
        }

        [Conditional("DEBUG")]
        public static void DrawImage(Mat mat, string fileName)
        {
            if (string.IsNullOrEmpty(DebugPath))
            {
                return;
            }

            mat.Save($"{DebugPath}{s_debugIndex++:00}.{fileName}.png");
        }
    }
}
