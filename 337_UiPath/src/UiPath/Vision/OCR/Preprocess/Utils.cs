using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMagick;

namespace UiPath.Vision.OCR.Preprocess
{
    internal static class Utils
    {
        public static bool IsApproximatelyEqual(double expected, double actual, double epsilon)
        {
            return Math.Abs(expected - actual) <= epsilon;
        }

        public static MagickImage BitmapToMagickImage(Bitmap bitmap)
        {
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                return new MagickImage(ms);
            }
        }
    }
}
