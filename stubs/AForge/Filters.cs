// Stand-in for the AForge.NET imaging library: the filters the parts call.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    /// <summary>Binarizes an 8bpp grayscale image: pixels at or above the threshold become white.</summary>
    public class Threshold
    {
        private readonly int _threshold;
        public Threshold(int threshold) { _threshold = threshold; }

        public void ApplyInPlace(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("Source pixel format is not supported by the filter.");
            var p = Pixels.Read(image);
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                {
                    var i = y * p.Stride + x;
                    p.Data[i] = p.Data[i] >= _threshold ? (byte)255 : (byte)0;
                }
            p.Write(image);
        }
    }

    /// <summary>Converts a color image to 8bpp grayscale.</summary>
    public class Grayscale
    {
        public static class CommonAlgorithms
        {
            public static readonly Grayscale Y = new Grayscale();
        }

        public Bitmap Apply(Bitmap image)
        {
            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
                throw new ArgumentException("Source pixel format is not supported by the filter.");
            return Pixels.ToGray(image);
        }
    }

    public class Invert
    {
        public void ApplyInPlace(Bitmap image)
        {
            var p = Pixels.Read(image);
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                    for (var c = 0; c < System.Math.Min(3, p.Bpp); c++)
                    {
                        var i = y * p.Stride + x * p.Bpp + c;
                        p.Data[i] = (byte)(255 - p.Data[i]);
                    }
            p.Write(image);
        }
    }

    /// <summary>Rotates by the angle in degrees (counter-clockwise), growing the canvas to fit.</summary>
    public class RotateBilinear
    {
        private readonly double _angle;
        public Color FillColor { get; set; } = Color.Black;
        public RotateBilinear(double angle) { _angle = angle; }

        public Bitmap Apply(Bitmap image)
        {
            var rad = _angle * System.Math.PI / 180;
            double cos = System.Math.Abs(System.Math.Cos(rad)), sin = System.Math.Abs(System.Math.Sin(rad));
            var w = (int)System.Math.Ceiling(image.Width * cos + image.Height * sin);
            var h = (int)System.Math.Ceiling(image.Width * sin + image.Height * cos);
            using (var src = Pixels.ToColor(image, PixelFormat.Format24bppRgb))
            using (var result = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(result))
                {
                    g.Clear(FillColor);
                    g.InterpolationMode = InterpolationMode.Bilinear;
                    g.TranslateTransform(w / 2f, h / 2f);
                    g.RotateTransform((float)-_angle);
                    g.DrawImage(src, -image.Width / 2f, -image.Height / 2f, image.Width, image.Height);
                }
                return image.PixelFormat == PixelFormat.Format8bppIndexed ? Pixels.ToGray(result) : new Bitmap(result);
            }
        }
    }

    public class ResizeBicubic
    {
        private readonly int _width, _height;
        public ResizeBicubic(int newWidth, int newHeight) { _width = newWidth; _height = newHeight; }

        public Bitmap Apply(Bitmap image)
        {
            using (var src = Pixels.ToColor(image, PixelFormat.Format24bppRgb))
            using (var result = new Bitmap(_width, _height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(result))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.DrawImage(src, 0, 0, _width, _height);
                }
                return image.PixelFormat == PixelFormat.Format8bppIndexed ? Pixels.ToGray(result) : new Bitmap(result);
            }
        }
    }

    /// <summary>Sharpens by adding the difference between the image and its Gaussian blur.</summary>
    public class GaussianSharpen
    {
        private readonly double[] _kernel;

        public GaussianSharpen(double sigma)
        {
            _kernel = new double[5];
            double sum = 0;
            for (var i = 0; i < 5; i++) sum += _kernel[i] = System.Math.Exp(-(i - 2) * (i - 2) / (2 * sigma * sigma));
            for (var i = 0; i < 5; i++) _kernel[i] /= sum;
        }

        public void ApplyInPlace(Bitmap image)
        {
            var p = Pixels.Read(image);
            var channels = System.Math.Min(3, p.Bpp);
            var result = (byte[])p.Data.Clone();
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                    for (var c = 0; c < channels; c++)
                    {
                        double blur = 0;
                        for (var ky = 0; ky < 5; ky++)
                            for (var kx = 0; kx < 5; kx++)
                            {
                                var sx = System.Math.Min(p.Width - 1, System.Math.Max(0, x + kx - 2));
                                var sy = System.Math.Min(p.Height - 1, System.Math.Max(0, y + ky - 2));
                                blur += _kernel[kx] * _kernel[ky] * p.Data[sy * p.Stride + sx * p.Bpp + c];
                            }
                        var i = y * p.Stride + x * p.Bpp + c;
                        result[i] = (byte)System.Math.Min(255, System.Math.Max(0, System.Math.Round(2 * p.Data[i] - blur)));
                    }
            p.Data = result;
            p.Write(image);
        }
    }
}
