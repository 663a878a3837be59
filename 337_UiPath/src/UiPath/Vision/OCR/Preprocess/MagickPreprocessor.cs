/*
 * Runs OCR preprocessing steps on a Bitmap held by the base class by converting it lazily into a
 * MagickImage. The first operation converts Image to 24bpp RGB and then to a MagickImage, and
 * later operations edit that same MagickImage in place. Detach writes the result back into a new
 * Bitmap, disposes the old Bitmap and the MagickImage, and then hands over through the base
 * Detach. The expected order is Attach, any number of operations, then Detach.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMagick;

namespace UiPath.Vision.OCR.Preprocess
{
    internal class MagickPreprocessor : BaseImageProcessor
    {
        /// <summary>
        /// Null until an operation first needs it; while it is set, edits live here and Image is
        /// stale until Detach.
        /// </summary>
        private MagickImage _magickImage;

        public override void Attach(Bitmap image)
        {
            base.Attach(image);
        }

        public override Bitmap Detach()
        {
            // No operation ran, so Image already holds the result and no round trip is needed.
            if (_magickImage == null)
            {
                return base.Detach();
            }

            using (_magickImage)
            {

                var memoryStream = new MemoryStream();
                // Writing in the image's own format lets the Bitmap constructor decode it, and the
                // stream is rewound before it is read.
                _magickImage.Write(memoryStream, _magickImage.Format);
                memoryStream.Seek(0, SeekOrigin.Begin);

                // The previous Bitmap is disposed once the decoded one replaces it.
                using (Image)
                {
                    Image = new Bitmap(memoryStream);
                }

                // Clearing the field makes any later operation start again from the new Bitmap.
                _magickImage = null;
                return base.Detach();
            }
        }


        public override void Binarize(byte threshold)
        {
            EnsureMagickImageInitialized();

            _magickImage.AutoThreshold(AutoThresholdMethod.OTSU);
        }

        public override void Deskew()
        {
            EnsureMagickImageInitialized();

            var det = SkewAngleDetector.DetectSkewAngle(_magickImage);
            _magickImage.Rotate(det);
            // Rotation enlarges the canvas and leaves a page offset, which ResetPage resets to zero.
            _magickImage.ResetPage();
        }

        public override void Grayscale()
        {
            EnsureMagickImageInitialized();
            _magickImage.Grayscale();
        }

        public override void Invert()
        {
            EnsureMagickImageInitialized();

            _magickImage.Negate(Channels.RGB);
        }

        public override void RemoveLines()
        {
        }

        public override void Scale(double scaleValue)
        {
            EnsureMagickImageInitialized();

            // For example, 1000x800 at scale 1.5 becomes 1500x1200, and the casts drop any
            // fraction.
            _magickImage.InterpolativeResize(
                (uint) (_magickImage.Width * scaleValue),
                (uint) (_magickImage.Height * scaleValue),
                PixelInterpolateMethod.Catrom);
        }

        public override void Sharpen()
        {
            EnsureMagickImageInitialized();

            _magickImage.Sharpen(5, 2);
        }

        private void EnsureMagickImageInitialized()
        {
            if (_magickImage == null)
            {
                // Conversion happens first, so the Bitmap handed to Utils is always 24bpp RGB.
                EnsureImageFormat(PixelFormat.Format24bppRgb);
                _magickImage = Utils.BitmapToMagickImage(Image);
            }
        }

        /// <summary>
        ///     ensures that the current <see cref="Image" /> has the specified <see cref="PixelFormat" />
        ///     if it doesn't, it creates a new image with the format.
        /// </summary>
        /// <param name="format">Format.</param>
        private void EnsureImageFormat(PixelFormat format)
        {
            if (Image.PixelFormat == format)
            {
                return;
            }

            // The source Bitmap is disposed after its converted copy is assigned.
            using (var src = Image)
            {
                Image = Clone(src, format);
            }
        }

        /// <summary>
        ///     Creates a clone of a Bitmap, with the specified format.
        /// </summary>
        /// <param name="initial">Initial.</param>
        /// <param name="format">Format.</param>
        /// <returns></returns>
        private static Bitmap Clone(Bitmap initial, PixelFormat format)
        {
            // Drawing through Graphics converts the pixels into the new format; if drawing fails,
            // the new Bitmap is disposed and the exception is rethrown.
            var n = new Bitmap(initial.Width, initial.Height, format);

            try
            {
                using (var gr = Graphics.FromImage(n))
                {
                    gr.DrawImage(initial, 0, 0, initial.Width, initial.Height);
                }

                return n;
            }
            catch
            {
                n?.Dispose();
                throw;
            }
        }
    }
}
