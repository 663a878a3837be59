using System.Drawing;
using System.IO;
using AForge.Imaging;
using ImageMagick;

namespace UiPath.Vision.OCR.Preprocess
{
    internal static class SkewAngleDetector
    {
        /// <summary>
        /// The clockwise angle in degrees that straightens the text lines (the counter-clockwise
        /// skew of the text), measured on a copy so the image itself is left for the caller to
        /// rotate.
        /// </summary>
        public static double DetectSkewAngle(MagickImage image)
        {
            using (var ms = new MemoryStream())
            {
                image.Write(ms, MagickFormat.Png);
                ms.Position = 0;
                using (var bitmap = new Bitmap(ms))
                    return new DocumentSkewChecker().GetSkewAngle(bitmap);
            }
        }
    }
}
