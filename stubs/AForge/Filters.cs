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

    /// <summary>Converts a color image to 8bpp grayscale, weighting red, green and blue by the coefficients (BT.709 by default).</summary>
    public class Grayscale
    {
        public static class CommonAlgorithms
        {
            public static readonly Grayscale Y = new Grayscale();
            public static readonly Grayscale BT709 = new Grayscale(0.2125, 0.7154, 0.0721);
        }

        private readonly double _red, _green, _blue;

        public Grayscale() : this(0.2125, 0.7154, 0.0721)
        {
        }

        public Grayscale(double cr, double cg, double cb)
        {
            _red = cr;
            _green = cg;
            _blue = cb;
        }

        public Bitmap Apply(Bitmap image)
        {
            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
                throw new ArgumentException("Source pixel format is not supported by the filter.");
            return Pixels.ToGray(image, _red, _green, _blue);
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

    /// <summary>
    /// Rotates by the angle in degrees (counter-clockwise) about the centre with bicubic interpolation; with
    /// keepSize the canvas keeps the image's size (corners are cut), else it grows to fit.
    /// </summary>
    public class RotateBicubic
    {
        private readonly double _angle;
        private readonly bool _keepSize;
        public Color FillColor { get; set; } = Color.Black;
        public RotateBicubic(double angle, bool keepSize) { _angle = angle; _keepSize = keepSize; }

        public Bitmap Apply(Bitmap image)
        {
            var rad = _angle * System.Math.PI / 180;
            double cos = System.Math.Abs(System.Math.Cos(rad)), sin = System.Math.Abs(System.Math.Sin(rad));
            var w = _keepSize ? image.Width : (int)System.Math.Ceiling(image.Width * cos + image.Height * sin);
            var h = _keepSize ? image.Height : (int)System.Math.Ceiling(image.Width * sin + image.Height * cos);
            using (var src = Pixels.ToColor(image, PixelFormat.Format24bppRgb))
            using (var result = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(result))
                {
                    g.Clear(FillColor);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.TranslateTransform(w / 2f, h / 2f);
                    g.RotateTransform((float)-_angle);
                    g.DrawImage(src, -image.Width / 2f, -image.Height / 2f, image.Width, image.Height);
                }
                return image.PixelFormat == PixelFormat.Format8bppIndexed ? Pixels.ToGray(result) : new Bitmap(result);
            }
        }
    }

    /// <summary>
    /// Hit-and-miss transform of an 8bpp binary image with a 3x3 structuring element: 1 must be white
    /// (foreground), 0 black, -1 either. Pixels where the element matches become white (HitAndMiss keeps only
    /// them), are added (Thickening) or removed (Thinning). Border pixels never match.
    /// </summary>
    public class HitAndMiss
    {
        public enum Modes
        {
            HitAndMiss,
            Thinning,
            Thickening
        }

        private readonly short[,] _se;
        private readonly Modes _mode;

        public HitAndMiss(short[,] se, Modes mode)
        {
            _se = se;
            _mode = mode;
        }

        public void ApplyInPlace(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("Source pixel format is not supported by the filter.");
            var p = Pixels.Read(image);
            var result = (byte[])p.Data.Clone();
            int rows = _se.GetLength(0), cols = _se.GetLength(1);
            for (var y = rows / 2; y < p.Height - rows / 2; y++)
                for (var x = cols / 2; x < p.Width - cols / 2; x++)
                {
                    var match = true;
                    for (var i = 0; i < rows && match; i++)
                        for (var j = 0; j < cols && match; j++)
                        {
                            var e = _se[i, j];
                            if (e == -1) continue;
                            var v = p.Data[(y + i - rows / 2) * p.Stride + x + j - cols / 2];
                            match = e == 1 ? v == 255 : v == 0;
                        }
                    var index = y * p.Stride + x;
                    if (_mode == Modes.HitAndMiss)
                        result[index] = match ? (byte)255 : (byte)0;
                    else if (match)
                        result[index] = _mode == Modes.Thickening ? (byte)255 : (byte)0;
                }
            if (_mode == Modes.HitAndMiss)
                for (var y = 0; y < p.Height; y++)
                    for (var x = 0; x < p.Width; x++)
                        if (y < rows / 2 || y >= p.Height - rows / 2 || x < cols / 2 || x >= p.Width - cols / 2)
                            result[y * p.Stride + x] = 0;
            p.Data = result;
            p.Write(image);
        }
    }

    /// <summary>Binary erosion of an 8bpp image: a pixel stays white only if all its 3x3 neighbours inside the image are white.</summary>
    public class BinaryErosion3x3
    {
        public void ApplyInPlace(Bitmap image) => Morphology.Apply(image, erode: true);
    }

    /// <summary>Binary dilatation of an 8bpp image: a pixel becomes white if any of its 3x3 neighbours is white.</summary>
    public class BinaryDilatation3x3
    {
        public void ApplyInPlace(Bitmap image) => Morphology.Apply(image, erode: false);
    }

    internal static class Morphology
    {
        public static void Apply(Bitmap image, bool erode)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("Source pixel format is not supported by the filter.");
            var p = Pixels.Read(image);
            var result = (byte[])p.Data.Clone();
            for (var y = 0; y < p.Height; y++)
                for (var x = 0; x < p.Width; x++)
                {
                    var value = erode ? 255 : 0;
                    for (var dy = -1; dy <= 1; dy++)
                        for (var dx = -1; dx <= 1; dx++)
                        {
                            int nx = x + dx, ny = y + dy;
                            if (nx < 0 || ny < 0 || nx >= p.Width || ny >= p.Height) continue;
                            var v = p.Data[ny * p.Stride + nx];
                            value = erode ? System.Math.Min(value, v) : System.Math.Max(value, v);
                        }
                    result[y * p.Stride + x] = (byte)value;
                }
            p.Data = result;
            p.Write(image);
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

    /// <summary>Cuts the rectangle (clipped to the image) out of an 8bpp, 24bpp or 32bpp image into a new one.</summary>
    public class Crop
    {
        private readonly Rectangle _rectangle;
        public Crop(Rectangle rectangle) { _rectangle = rectangle; }

        public Bitmap Apply(Bitmap image)
        {
            var area = Rectangle.Intersect(_rectangle, new Rectangle(0, 0, image.Width, image.Height));
            if (area.Width <= 0 || area.Height <= 0)
                throw new ArgumentException("The rectangle lies outside the image.");
            var src = Pixels.Read(image);
            var result = src.Bpp == 1 ? Pixels.NewGray(area.Width, area.Height) : new Bitmap(area.Width, area.Height, image.PixelFormat);
            var dst = Pixels.Read(result);
            for (var y = 0; y < area.Height; y++)
                Array.Copy(src.Data, (area.Y + y) * src.Stride + area.X * src.Bpp, dst.Data, y * dst.Stride, area.Width * src.Bpp);
            dst.Write(result);
            return result;
        }
    }

    /// <summary>
    /// Binarizes an 8bpp grayscale image at the threshold given by simple image statistics: the mean of the
    /// pixels weighted by their gradient (the larger of the horizontal and vertical differences of the
    /// neighbours); pixels at or above it become white. A flat image gives threshold 0 (all white).
    /// </summary>
    public class SISThreshold
    {
        public void ApplyInPlace(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("Source pixel format is not supported by the filter.");
            var p = Pixels.Read(image);
            double weightTotal = 0, total = 0;
            for (var y = 1; y < p.Height - 1; y++)
                for (var x = 1; x < p.Width - 1; x++)
                {
                    var i = y * p.Stride + x;
                    var ex = System.Math.Abs(p.Data[i + 1] - p.Data[i - 1]);
                    var ey = System.Math.Abs(p.Data[i + p.Stride] - p.Data[i - p.Stride]);
                    var weight = System.Math.Max(ex, ey);
                    weightTotal += weight;
                    total += weight * p.Data[i];
                }
            new Threshold(weightTotal == 0 ? 0 : (int)(total / weightTotal)).ApplyInPlace(image);
        }
    }
}
