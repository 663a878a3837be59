/*
 * Runs OCR preprocessing steps on an attached bitmap through ImageMagick, converting to a
 * MagickImage only when the first operation needs it. Each operation calls
 * EnsureMagickImageInitialized, which builds the MagickImage once from a 24bpp RGB copy of the
 * bitmap, so later operations keep editing that same instance. Detach encodes the edited image
 * back into a new Bitmap and disposes the old one before handing off to the base class. Operations
 * therefore belong between Attach and Detach.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMagick;
using UiPath.OCR.Contracts.ImageProcessing;

namespace UiPath.Vision.OCR.Preprocess
{
    [ExcludeFromCodeCoverage]
    internal class MagickPreprocessor : BaseImageProcessor
    {
        /// <summary>
        /// Null until the first operation and again after Detach; between those it holds every edit
        /// made so far.
        /// </summary>
        private MagickImage _magickImage;

        /// <inheritdoc/>
        public override void Attach(Bitmap image)
        {
            base.Attach(image);
        }

        /// <inheritdoc/>
        public override Bitmap Detach()
        {
            if (_magickImage != null)
            {
                using (_magickImage)
                {
                    // Left open because a GDI+ Bitmap built from a stream needs that stream for
                    // the bitmap's whole lifetime.
                    var positionStream = new MemoryStream();
                    _magickImage.Write(positionStream, _magickImage.Format);
                    positionStream.Seek(0, SeekOrigin.Begin);
                    using (Image)
                    {
                        Image = new Bitmap(positionStream);
                    }

                    _magickImage = null;
                    return base.Detach();
                }
            }

            return base.Detach();
        }

        /// <inheritdoc/>
        public override void Binarize(byte threshold)
        {
            this.EnsureMagickImageInitialized();
            // Otsu's method takes the cut-off from the image's own histogram.
            _magickImage.AutoThreshold(AutoThresholdMethod.OTSU);
        }

        /// <inheritdoc/>
        public override void Deskew()
        {
            this.EnsureMagickImageInitialized();
            var angle = SkewAngleDetector.DetectSkewAngle(_magickImage);

            _magickImage.Rotate(angle);
            // Rotation grows the canvas and leaves a page offset; RePage resets it so the written
            // image starts at the origin.
            _magickImage.RePage();
        }

        /// <inheritdoc/>
        public override void Grayscale()
        {
            this.EnsureMagickImageInitialized();
            _magickImage.Grayscale();
        }

        /// <inheritdoc/>
        public override void Invert()
        {
            this.EnsureMagickImageInitialized();
            _magickImage.Negate(Channels.RGB);
        }

        /// <inheritdoc/>
        public override void RemoveLines()
        {
            return;
        }

        /// <inheritdoc/>
        public override void Scale(double scaleValue)
        {
            this.EnsureMagickImageInitialized();
            // The casts truncate: 333x200 at 1.5 gives 499x300, not 500x300.
            _magickImage.InterpolativeResize(
                (int)(_magickImage.Width * scaleValue),
                (int)(_magickImage.Height * scaleValue),
                PixelInterpolateMethod.Catrom);
        }

        /// <inheritdoc/>
        public override void Sharpen()
        {
            this.EnsureMagickImageInitialized();
            _magickImage.Sharpen(5f, 2f);
        }

        private void EnsureMagickImageInitialized()
        {
            if (_magickImage == null)
            {
                // The conversion always receives a 24bpp RGB bitmap, whatever format was attached.
                this.EnsureImageFormat(PixelFormat.Format24bppRgb);
                _magickImage = Utils.BitmapToMagickImage(Image);
            }
        }

        private void EnsureImageFormat(PixelFormat format)
        {
            if (Image.PixelFormat == format)
            {
                return;
            }

            using (var initial = Image)
            {
                Image = Clone(initial, format);
            }
        }

        private static Bitmap Clone(Bitmap initial, PixelFormat format)
        {
            var bitmap = new Bitmap(initial.Width, initial.Height, format);
            try
            {
                using (Graphics bitmapGraphics = Graphics.FromImage(bitmap))
                {
                    // Passing width and height draws at pixel size and ignores differing DPI
                    // settings between the two bitmaps.
                    bitmapGraphics.DrawImage(initial, 0, 0, initial.Width, initial.Height);
                }

                return bitmap;
            }
            catch
            {
                // Disposes the new bitmap if drawing fails, so only the caller's bitmap survives
                // the rethrow.
                bitmap?.Dispose();
                throw;
            }
        }
    }
}
