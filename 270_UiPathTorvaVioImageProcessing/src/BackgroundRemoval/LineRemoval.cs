using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace UiPath.TorvaVio.ImageProcessing.BackgroundRemoval
{
    internal static class LineRemoval
    {
        /// <summary>
        /// A copy of an 8bpp black and white image in which every horizontal run of black pixels
        /// at least minLength long is made white; shorter runs (text strokes) stay.
        /// </summary>
        public static Bitmap DeleteHorizontalBlackLines(Bitmap bitmap, int minLength)
        {
            var result = AForge.Imaging.Image.Clone(bitmap);
            var data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
            try
            {
                var row = new byte[data.Stride];
                for (var y = 0; y < result.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                    var runStart = -1;
                    for (var x = 0; x <= result.Width; x++)
                    {
                        var black = x < result.Width && row[x] == 0;
                        if (black && runStart < 0)
                        {
                            runStart = x;
                        }
                        else if (!black && runStart >= 0)
                        {
                            if (x - runStart >= minLength)
                            {
                                for (var i = runStart; i < x; i++)
                                    row[i] = 255;
                            }
                            runStart = -1;
                        }
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }
            }
            finally
            {
                result.UnlockBits(data);
            }
            return result;
        }
    }
}
