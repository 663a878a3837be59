// Stand-in for the AForge.NET imaging library: pixel access shared by the filters below.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    /// <summary>Copies a bitmap's pixels to and from a byte array (8bpp indexed, 24bpp or 32bpp).</summary>
    internal sealed class Pixels
    {
        public int Width, Height, Stride, Bpp;
        public byte[] Data;

        public static Pixels Read(Bitmap bmp)
        {
            var p = new Pixels { Width = bmp.Width, Height = bmp.Height, Bpp = System.Drawing.Image.GetPixelFormatSize(bmp.PixelFormat) / 8 };
            if (p.Bpp != 1 && p.Bpp != 3 && p.Bpp != 4)
                throw new ArgumentException("Unsupported pixel format " + bmp.PixelFormat);
            var bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            try
            {
                p.Stride = bd.Stride;
                p.Data = new byte[bd.Stride * bmp.Height];
                Marshal.Copy(bd.Scan0, p.Data, 0, p.Data.Length);
            }
            finally { bmp.UnlockBits(bd); }
            return p;
        }

        public void Write(Bitmap bmp)
        {
            var bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            try { Marshal.Copy(Data, 0, bd.Scan0, Data.Length); }
            finally { bmp.UnlockBits(bd); }
        }

        /// <summary>Luminance (BT.709) of the pixel.</summary>
        public byte Gray(int x, int y)
        {
            var i = y * Stride + x * Bpp;
            if (Bpp == 1) return Data[i];
            return (byte)(0.2125 * Data[i + 2] + 0.7154 * Data[i + 1] + 0.0721 * Data[i]);
        }

        public static Bitmap NewGray(int width, int height)
        {
            var bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var palette = bmp.Palette;
            for (var i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
            bmp.Palette = palette;
            return bmp;
        }

        public static Bitmap ToGray(Bitmap source) => ToGray(source, 0.2125, 0.7154, 0.0721);

        /// <summary>An 8bpp copy whose gray value weights red, green and blue by the coefficients.</summary>
        public static Bitmap ToGray(Bitmap source, double red, double green, double blue)
        {
            var src = Read(source);
            var result = NewGray(source.Width, source.Height);
            var dst = Read(result);
            for (var y = 0; y < src.Height; y++)
                for (var x = 0; x < src.Width; x++)
                {
                    var i = y * src.Stride + x * src.Bpp;
                    dst.Data[y * dst.Stride + x] = src.Bpp == 1
                        ? src.Data[i]
                        : (byte)System.Math.Min(255, red * src.Data[i + 2] + green * src.Data[i + 1] + blue * src.Data[i]);
                }
            dst.Write(result);
            return result;
        }

        /// <summary>Draws the image through GDI+ into a 24bpp (or 32bpp) copy.</summary>
        public static Bitmap ToColor(Bitmap source, PixelFormat format)
        {
            var result = new Bitmap(source.Width, source.Height, format);
            if (source.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                var src = Read(source);
                var dst = Read(result);
                for (var y = 0; y < src.Height; y++)
                    for (var x = 0; x < src.Width; x++)
                    {
                        var g = source.Palette.Entries.Length > 0 ? source.Palette.Entries[src.Data[y * src.Stride + x]].G : src.Data[y * src.Stride + x];
                        for (var c = 0; c < System.Math.Min(3, dst.Bpp); c++) dst.Data[y * dst.Stride + x * dst.Bpp + c] = g;
                        if (dst.Bpp == 4) dst.Data[y * dst.Stride + x * 4 + 3] = 255;
                    }
                dst.Write(result);
                return result;
            }
            using (var g = Graphics.FromImage(result))
                g.DrawImage(source, 0, 0, source.Width, source.Height);
            return result;
        }
    }
}
