/*
 * Applies AForge filters to the attached bitmap to prepare it for OCR, first converting the pixel
 * format to one each filter accepts. In-place filters change the current bitmap. The other filters
 * return a new bitmap that replaces Image, and the old bitmap is disposed, so a reference taken
 * before such a call may point to a disposed image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using AForge.Imaging;
using AForge.Imaging.Filters;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.OCR.Preprocess
{
    internal class AforgePreprocessor : BaseImageProcessor
    {
        public override void Attach(Bitmap image)
        {
            Image = image;
            // Images under 24 bits per pixel are converted to 24-bit RGB; deeper images are kept
            // as they are.
            if (System.Drawing.Image.GetPixelFormatSize(Image.PixelFormat) < 24)
            {
                EnsureImageFormat(PixelFormat.Format24bppRgb);
            }
        }

        public override void Binarize(byte threshold)
        {
            EnsureImageFormat(PixelFormat.Format8bppIndexed);
            (new Threshold(threshold)).ApplyInPlace(Image);
        }

        public override void Deskew()
        {
            var dsc = new DocumentSkewChecker();

            EnsureImageFormat(PixelFormat.Format8bppIndexed);
            var angle = dsc.GetSkewAngle(Image);
            // A reported angle of -90 is treated as no usable skew, and the image is not
            // rotated.
            if (Utils.IsApproximatelyEqual(-90, angle, 1e-6))
            {
                return;
            }

            // The using captures the bitmap held before the assignment, so the unrotated image is
            // disposed while Image keeps the rotated one. Corners left uncovered by the rotation
            // are filled white.
            using (Image)
            {
                var rotationFilter = new RotateBilinear(-angle) { FillColor = Color.White };
                Image = rotationFilter.Apply(Image);
            }
        }

        public override void Grayscale()
        {
            var bitdepth = System.Drawing.Image.GetPixelFormatSize(Image.PixelFormat);
            // Images of 8 bits or fewer per pixel are left unchanged.
            if (bitdepth <= 8)
            {
                return;
            }

            //indexed bitness not supported in in-place grayscaling
            if (16 == bitdepth)
            {
                EnsureImageFormat(PixelFormat.Format24bppRgb);
            }

            using (Image)
            {
                Image = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.Y.Apply(Image);
            }
        }

        public override void Invert()
        {
            var bitdepth = System.Drawing.Image.GetPixelFormatSize(Image.PixelFormat);
            if (1 == bitdepth || 32 == bitdepth)
            {
                // 1-bit images become 8-bit indexed and 32-bit images become 24-bit RGB; other
                // depths are inverted as they are.
                EnsureImageFormat(1 == bitdepth ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
            }

            (new Invert()).ApplyInPlace(Image);
        }

        public override void RemoveLines()
        {
        }

        public override void Scale(double scale)
        {
            var bitness = System.Drawing.Image.GetPixelFormatSize(Image.PixelFormat);
            if (8 != bitness && 24 != bitness)
            {
                // Depths other than 8 and 24 become 24-bit RGB when above 8 bits and 8-bit indexed
                // otherwise.
                EnsureImageFormat(bitness > 8 ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed);
            }

            using (Image)
            {
                // The new size is truncated: 800×600 at scale 1.5 gives 1200×900, and 801×601 at
                // 0.5 gives 400×300.
                var scaleFilter = new ResizeBicubic((int)(Image.Width * scale), (int)(Image.Height * scale));
                Image = scaleFilter.Apply(Image);
            }
        }

        public override void Sharpen()
        {
            if (1 == System.Drawing.Image.GetPixelFormatSize(Image.PixelFormat))
            {
                EnsureImageFormat(PixelFormat.Format8bppIndexed);
            }

            (new GaussianSharpen(2.0)).ApplyInPlace(Image);
        }

        private void EnsureImageFormat(PixelFormat format)
        {
            if (Image.PixelFormat.Equals(format))
            {
                return;
            }

            // The clone is made in the requested format and keeps the source resolution; the
            // source bitmap is disposed on leaving the using block.
            using (var origin = Image)
            {
                Image = AForge.Imaging.Image.Clone(Image, format);
                Image.SetResolution(origin.HorizontalResolution, origin.VerticalResolution);
            }
        }
    }
}
