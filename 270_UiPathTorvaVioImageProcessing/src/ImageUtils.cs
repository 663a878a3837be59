using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.ImageProcessing
{
    /// <summary>
    /// Page image helpers of the position-based extraction: turning a page upright, mapping it into
    /// template coordinates, cutting out and scaling field images, and their base64 PNG form.
    /// </summary>
    internal static class ImageUtils
    {
        /// <summary>
        /// Turns the image in place so that a page recorded with the given rotation stands upright;
        /// an unrotated page (or one whose turn is unknown) stays as it is.
        /// </summary>
        public static void CorrectOrientation(this Image image, Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.CW:
                    image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
                case Rotation.Flip:
                    image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case Rotation.CCW:
                    image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
            }
        }

        /// <summary>
        /// Draws the page image in template coordinates: the image's pixels are taken to page units
        /// by the render scale (page units per image pixel), moved by the transformation, and drawn
        /// on a canvas of the template page's size times the render scale, so a template box times
        /// the render scale is its place on the result (white where the page does not reach).
        /// </summary>
        public static Bitmap TransformImage(Bitmap image, Matrix transformation, int templateWidth, int templateHeight, double renderScale)
        {
            var scale = renderScale > 0 ? renderScale : 1;
            var result = new Bitmap(Math.Max(1, (int)Math.Ceiling(templateWidth * scale)), Math.Max(1, (int)Math.Ceiling(templateHeight * scale)));
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.Clear(Color.White);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.ScaleTransform((float)scale, (float)scale);
                if (transformation != null)
                {
                    graphics.MultiplyTransform(transformation);
                }
                graphics.DrawImage(image, new RectangleF(0, 0, (float)(image.Width * scale), (float)(image.Height * scale)));
            }

            return result;
        }

        /// <summary>
        /// A copy of the part of the image inside the rectangle (which must lie within the image).
        /// </summary>
        public static Bitmap CropImage(this Bitmap image, Rectangle area)
        {
            return image.Clone(area, image.PixelFormat);
        }

        public static Bitmap ResizeImage(Bitmap image, int width, int height)
        {
            var result = new Bitmap(width, height);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, new Rectangle(0, 0, width, height));
            }

            return result;
        }

        public static string BitmapToBase64(Bitmap image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
