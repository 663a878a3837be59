using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using UiPath.Vision;
using UiPath.Vision.OCR;

namespace UiPath.Core
{
    /// <summary>
    /// An image of the screen or of a file, as the image activities find, wait for and read it.
    /// </summary>
    public class Image : IDisposable
    {
        Bitmap _bitmap;

        public Bitmap Bitmap { get { return _bitmap; } }

        /// <summary>The image of a native bitmap handle.</summary>
        public Image(IntPtr hBitmap)
        {
            _bitmap = System.Drawing.Image.FromHbitmap(hBitmap);
        }

        /// <summary>A capture of the screen rectangle.</summary>
        public Image(Rectangle screenRegion)
        {
            try
            {
                _bitmap = UiImage.CreateFromScreen(screenRegion).Bitmap;
            }
            catch (Exception e) when (e is ArgumentException || e is System.ComponentModel.Win32Exception || e is NotSupportedException)
            {
                throw new ImageOperationException("The screen could not be captured: " + e.Message, e);
            }
        }

        /// <summary>A copy of the given frame of an image (the page of a multi-page image).</summary>
        public Image(System.Drawing.Image image, int frame)
        {
            if (frame > 0)
            {
                image.SelectActiveFrame(FrameDimension.Page, frame);
            }
            _bitmap = new Bitmap(image);
        }

        /// <summary>The image of its Base64 text (PNG or any format that GDI+ reads).</summary>
        public Image(string base64)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(base64)))
            using (var decoded = System.Drawing.Image.FromStream(stream))
            {
                _bitmap = new Bitmap(decoded);
            }
        }

        Image(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        /// <summary>An empty image, to be filled by <see cref="LoadFile"/>.</summary>
        public Image()
        {
        }

        /// <summary>Replaces the image with a copy of the image file's first frame.</summary>
        public void LoadFile(string path)
        {
            using (var loaded = System.Drawing.Image.FromFile(path))
            {
                var copy = new Bitmap(loaded);
                _bitmap?.Dispose();
                _bitmap = copy;
            }
        }

        /// <summary>Writes the image to the file, in the format that its extension names (PNG otherwise).</summary>
        public void SaveFile(string path)
        {
            _bitmap.Save(path, FormatOfExtension(Path.GetExtension(path)));
        }

        /// <summary>The MD5 of the image's PNG bytes, as 32 lowercase hexadecimal digits: the image's file name.</summary>
        public string Hash
        {
            get
            {
                using (var stream = new MemoryStream())
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    _bitmap.Save(stream, ImageFormat.Png);
                    return string.Concat(md5.ComputeHash(stream.ToArray()).Select(b => b.ToString("x2")));
                }
            }
        }

        /// <summary>Writes the image as PNG into the folder (created if missing), named by its <see cref="Hash"/>.</summary>
        public void SaveFileByHashName(string folder)
        {
            Directory.CreateDirectory(folder);
            _bitmap.Save(Path.Combine(folder, Hash + ".png"), ImageFormat.Png);
        }

        /// <summary>
        /// The part of the image inside <paramref name="area"/>, further limited to the clipping region (relative to the
        /// area); with <paramref name="expand"/> a margin of half the part's size is kept around it. The whole image when
        /// the area is null or lies outside the image.
        /// </summary>
        public Image CropImage(Region area, Region clippingRegion, bool expand = false)
        {
            var bounds = new Rectangle(Point.Empty, _bitmap.Size);
            if (area == null || !area.Rectangle.HasValue)
            {
                return new Image(new Bitmap(_bitmap));
            }
            var crop = area.Rectangle.Value;
            if (clippingRegion != null && clippingRegion.Rectangle.HasValue)
            {
                var clip = clippingRegion.Rectangle.Value;
                clip.Offset(crop.Location);
                crop.Intersect(clip);
            }
            if (expand)
            {
                crop.Inflate(crop.Width / 2, crop.Height / 2);
            }
            crop.Intersect(bounds);
            if (crop.Width <= 0 || crop.Height <= 0)
            {
                return new Image(new Bitmap(_bitmap));
            }
            return new Image(_bitmap.Clone(crop, _bitmap.PixelFormat));
        }

        static ImageFormat FormatOfExtension(string extension)
        {
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".bmp":
                    return ImageFormat.Bmp;
                case ".gif":
                    return ImageFormat.Gif;
                case ".tif":
                case ".tiff":
                    return ImageFormat.Tiff;
                default:
                    return ImageFormat.Png;
            }
        }

        /// <summary>The image as Base64 PNG text.</summary>
        public string Base64
        {
            get
            {
                using (var stream = new MemoryStream())
                {
                    _bitmap.Save(stream, ImageFormat.Png);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        public UiImage UiImage
        {
            get { return new UiImage(_bitmap); }
        }

        /// <summary>
        /// A capture of the screen rectangle inside a border of the given size and color;
        /// <paramref name="capturedRegion"/> gets where the capture lies in the result.
        /// </summary>
        public static Image CreateFromScreen(Rectangle region, Size border, Color fill, out Rectangle capturedRegion)
        {
            capturedRegion = Rectangle.Empty;
            return new Image(UiImage.CreateFromScreen(region, border, fill, ref capturedRegion).Bitmap);
        }

        public OCROutput ScrapeOCR(OCROptions options, CancellationToken cancellationToken)
        {
            return UiImage.ScrapeOCR(options, cancellationToken);
        }

        /// <summary>
        /// Where <paramref name="image"/> first appears in this image, scanning rows from the top;
        /// an empty region when it does not. Accuracy (0 to 1) is the share of pixels that must
        /// match, a pixel matching when each color channel differs by at most 10%.
        /// </summary>
        public Region Find(Image image, double accuracy)
        {
            return FindAll(image, accuracy).FirstOrDefault() ?? new Region();
        }

        /// <summary>
        /// Every place where <paramref name="image"/> appears, in scan order; a match that overlaps
        /// one found before it is left out.
        /// </summary>
        public IEnumerable<Region> FindAll(Image image, double accuracy)
        {
            var found = new List<Rectangle>();
            int[] haystack = Pixels(_bitmap), needle = Pixels(image._bitmap);
            int width = _bitmap.Width, height = _bitmap.Height, w = image._bitmap.Width, h = image._bitmap.Height;
            int allowedMisses = (int)((1 - Math.Max(0, Math.Min(1, accuracy))) * w * h);
            for (int y = 0; y + h <= height; y++)
            {
                for (int x = 0; x + w <= width; x++)
                {
                    int misses = 0;
                    for (int j = 0; j < h && misses <= allowedMisses; j++)
                    {
                        for (int i = 0; i < w && misses <= allowedMisses; i++)
                        {
                            if (!Close(haystack[(y + j) * width + x + i], needle[j * w + i]))
                            {
                                misses++;
                            }
                        }
                    }
                    var match = new Rectangle(x, y, w, h);
                    if (misses <= allowedMisses && !found.Any(f => f.IntersectsWith(match)))
                    {
                        found.Add(match);
                        yield return new Region(match);
                    }
                }
            }
        }

        static bool Close(int a, int b)
        {
            const int tolerance = 25;
            return Math.Abs(((a >> 16) & 0xFF) - ((b >> 16) & 0xFF)) <= tolerance
                && Math.Abs(((a >> 8) & 0xFF) - ((b >> 8) & 0xFF)) <= tolerance
                && Math.Abs((a & 0xFF) - (b & 0xFF)) <= tolerance;
        }

        static int[] Pixels(Bitmap bitmap)
        {
            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            var data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var pixels = new int[bitmap.Width * bitmap.Height];
                for (int row = 0; row < bitmap.Height; row++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + row * data.Stride, pixels, row * bitmap.Width, bitmap.Width);
                }
                return pixels;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        public static implicit operator System.Drawing.Image(Image image)
        {
            return image?._bitmap;
        }

        public static implicit operator Image(System.Drawing.Image image)
        {
            return image == null ? null : new Image(image, 0);
        }

        public void Dispose()
        {
            _bitmap?.Dispose();
            _bitmap = null;
        }
    }
}
