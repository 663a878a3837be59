// Stand-in for the Emgu CV wrapper of OpenCV: conversions between bitmaps and matrices (three-channel BGR
// from any bitmap; one channel becomes an 8bpp grayscale bitmap, three channels a 24bpp one).
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    public static class BitmapExtension
    {
        public static unsafe Mat ToMat(this Bitmap bitmap)
        {
            var mat = new Mat(bitmap.Height, bitmap.Width, DepthType.Cv8U, 3);
            using (var rgb = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb))
            {
                var data = rgb.LockBits(new Rectangle(0, 0, rgb.Width, rgb.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    for (var y = 0; y < rgb.Height; y++)
                    {
                        var source = (byte*)data.Scan0 + y * data.Stride;
                        var target = mat.BytePtr(y);
                        for (var i = 0; i < rgb.Width * 3; i++) target[i] = source[i];
                    }
                }
                finally
                {
                    rgb.UnlockBits(data);
                }
            }
            return mat;
        }

        public static unsafe Bitmap ToBitmap(this Mat mat, bool tryDataSharing = false)
        {
            var gray = mat.NumberOfChannels == 1;
            var bitmap = new Bitmap(mat.Width, mat.Height, gray ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
            if (gray)
            {
                var palette = bitmap.Palette;
                for (var i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
            }
            var data = bitmap.LockBits(new Rectangle(0, 0, mat.Width, mat.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                var rowBytes = mat.Width * (gray ? 1 : 3);
                for (var y = 0; y < mat.Height; y++)
                {
                    var target = (byte*)data.Scan0 + y * data.Stride;
                    if (mat.Depth == DepthType.Cv8U && (gray || mat.NumberOfChannels == 3))
                    {
                        var source = mat.BytePtr(y);
                        for (var i = 0; i < rowBytes; i++) target[i] = source[i];
                    }
                    else
                    {
                        for (var x = 0; x < mat.Width; x++)
                            for (var c = 0; c < (gray ? 1 : 3); c++)
                                target[x * (gray ? 1 : 3) + c] = (byte)System.Math.Max(0, System.Math.Min(255, mat.Get(y, x, System.Math.Min(c, mat.NumberOfChannels - 1))));
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
