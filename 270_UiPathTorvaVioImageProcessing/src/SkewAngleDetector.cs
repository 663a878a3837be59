using System.Drawing;
using AForge.Imaging;

namespace UiPath.TorvaVio.ImageProcessing
{
    internal static class SkewAngleDetector
    {
        /// <summary>
        /// The counter-clockwise angle in degrees of the text lines on the page; rotating the image
        /// by its negative straightens them. A page without dark pixels gives 0.
        /// </summary>
        public static float Detect(Bitmap image)
        {
            return (float)new DocumentSkewChecker().GetSkewAngle(image);
        }
    }
}
