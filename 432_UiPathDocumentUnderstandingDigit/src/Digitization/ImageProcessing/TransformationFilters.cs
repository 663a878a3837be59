/*
 * Geometric helpers for page images: rotation about the image centre through OpenCV via Emgu,
 * either into a Bitmap or inside an existing Mat, and a byte-level crop of a Bitmap into a new
 * Bitmap of the same pixel format. Rotations keep the original size and fill uncovered corners
 * with white. CropImage sets the target's palette or resolution first, then copies rows straight
 * from the locked source bits into the locked target bits.
 */
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    internal static class TransformationFilters
    {
        public static Bitmap RotateImage(Bitmap bitmap, float angle)
        {
            // Half the width and half the height give the rotation centre in pixel coordinates.
            var originalWidth = bitmap.Width / 2f;
            var originalHeight = bitmap.Height / 2f;

            var originalCenter = new PointF(originalWidth, originalHeight);
            using (Mat m = bitmap.ToMat())
            using (Mat rot = new Mat())
            {
                // Scale 1 keeps the size; OpenCV treats a positive angle as counter-clockwise
                // rotation with the origin at the top-left.
                CvInvoke.GetRotationMatrix2D(originalCenter, angle, 1, rot);
                // Source and destination are the same Mat and the output size equals the input
                // size, so corners rotated outside the frame are clipped and uncovered areas get
                // the constant white border value.
                CvInvoke.WarpAffine(m, m, rot, bitmap.Size,
                    Inter.Cubic, Warp.Default, BorderType.Constant, new MCvScalar(255, 255, 255, 255));
                return m.ToBitmap(false);
            }
        }

        public static void RotateImageInPlace(Mat cvImage, float angle)
        {
            var originalWidth = cvImage.Width / 2f;
            var originalHeight = cvImage.Height / 2f;

            var originalCenter = new PointF(originalWidth, originalHeight);
            using (Mat rot = new Mat())
            {
                CvInvoke.GetRotationMatrix2D(originalCenter, angle, 1, rot);
                // Same warp as RotateImage, writing back into the caller's Mat.
                CvInvoke.WarpAffine(cvImage, cvImage, rot, cvImage.Size,
                    Inter.Cubic, Warp.Default, BorderType.Constant, new MCvScalar(255, 255, 255, 255));
            }
        }

        /// <summary>
        /// Fixed resolution given to indexed crops, which cannot go through Graphics.
        /// </summary>
        static readonly int WinDefaultDPI = 96;

        public static unsafe Bitmap CropImage(Bitmap image, Rectangle rectangle)
        {
            // Whole bytes per pixel: 24bpp gives 3 and 32bpp gives 4, while formats under 8 bits
            // give 0 and fail the check below.
            int bytesPerPixel = Image.GetPixelFormatSize(image.PixelFormat) / 8;
            Utils.Check.Condition(bytesPerPixel >= 1, "Unsuported pixel format " + image.PixelFormat.ToString());

            Rectangle imageRectangle = rectangle;
            // The intersection equals the request only when the rectangle lies wholly inside the
            // image, so any overhang fails the check.
            imageRectangle.Intersect(new Rectangle(0, 0, image.Width, image.Height));
            Utils.Check.Condition(imageRectangle == rectangle, "Rectangle to crop is outside of image area");

            int first = rectangle.Top;
            int last = rectangle.Bottom;

            Bitmap croppedImage = new Bitmap(rectangle.Width, rectangle.Height, image.PixelFormat);

            try
            {
                if (image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed ||
                    image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                {
                    // Graphics.FromImage throws for indexed pixel formats, so indexed crops copy
                    // the palette and take a fixed 96 DPI instead of reading the source's
                    // resolution.
                    croppedImage.Palette = image.Palette;
                    croppedImage.SetResolution(WinDefaultDPI, WinDefaultDPI);
                }
                else
                {
                    using (Graphics gfx = Graphics.FromImage(image))
                    {
                        croppedImage.SetResolution(gfx.DpiX, gfx.DpiY);
                    }
                }

                System.Drawing.Imaging.BitmapData imageData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, image.PixelFormat);
                System.Drawing.Imaging.BitmapData croppedImageData = croppedImage.LockBits(new Rectangle(0, 0, croppedImage.Width, croppedImage.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, croppedImage.PixelFormat);

                try
                {
                    // Starts at the crop's top-left byte: Top rows of stride plus Left pixels, so
                    // Left 10 at 3 bytes per pixel is 30 bytes into the row.
                    byte* unsafeImage = (byte*)imageData.Scan0 + first * imageData.Stride + rectangle.Left * bytesPerPixel;
                    byte* imageRowStart = (byte*)croppedImageData.Scan0;

                    for (int y = first; y < last; y++)
                    {
                        // Copies Width times bytes-per-pixel bytes per row, then each bitmap's
                        // pointer advances by its own stride, since the source and target strides
                        // can differ.
                        for (int x = 0; x < rectangle.Width * bytesPerPixel; x++)
                        {
                            imageRowStart[x] = unsafeImage[x];
                        }
                        unsafeImage += imageData.Stride;
                        imageRowStart += croppedImageData.Stride;
                    }
                }
                finally
                {
                    // Both bitmaps are unlocked even if copying fails, before the catch disposes
                    // the crop.
                    croppedImage.UnlockBits(croppedImageData);
                    image.UnlockBits(imageData);
                }
            }
            catch
            {
                // On any failure the new bitmap is disposed and the exception rethrown, so the
                // caller only ever receives a completed crop.
                croppedImage.Dispose();
                throw;
            }

            return croppedImage;
        }

        static System.Drawing.Drawing2D.Matrix GetScalingMatrix(float factor)
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            // Applies a uniform scale on both axes to an identity matrix; the returned Matrix is
            // disposable and belongs to the caller.
            matrix.Scale(factor, factor, System.Drawing.Drawing2D.MatrixOrder.Append);
            return matrix;
        }
    }
}
