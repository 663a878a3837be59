using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Preprocessing
{
    /// <summary>
    /// Writes a page image in the format that the digitization steps read; each image is handled by one converter.
    /// </summary>
    internal interface IImageConverter
    {
        /// <summary>
        /// True for the input images (as decoded) that this converter writes.
        /// </summary>
        bool CanHandleContent(Bitmap image);

        /// <summary>
        /// Writes the bitmap into the output; tells whether a new bitmap was made for it and the format written.
        /// </summary>
        (bool newBitmapCreated, ImageFormat imageFormat) ConvertAndSaveOutput(Bitmap bitmap, string contentType, Stream output);
    }

    /// <summary>
    /// PNG, JPEG and TIFF images are written in their own format.
    /// </summary>
    internal sealed class NoConversionImageConverter : IImageConverter
    {
        private static readonly ImageFormat[] s_keptFormats = { ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Tiff };

        public bool CanHandleContent(Bitmap image) => s_keptFormats.Any(format => format.Equals(image.RawFormat));

        public (bool newBitmapCreated, ImageFormat imageFormat) ConvertAndSaveOutput(Bitmap bitmap, string contentType, Stream output)
        {
            var format = ContentTypeUtilities.CompareStringsCaseInsensitive(contentType, ContentTypeUtilities.PngContentType)
                ? ImageFormat.Png
                : ContentTypeUtilities.CompareStringsCaseInsensitive(contentType, ContentTypeUtilities.TiffContentType)
                    ? ImageFormat.Tiff
                    : ImageFormat.Jpeg;
            bitmap.Save(output, format);
            return (false, format);
        }
    }

    /// <summary>
    /// Every other image (BMP, GIF) is written as JPEG.
    /// </summary>
    internal sealed class JpgImageConverter : IImageConverter
    {
        private readonly NoConversionImageConverter _keptFormats = new NoConversionImageConverter();

        public bool CanHandleContent(Bitmap image) => !_keptFormats.CanHandleContent(image);

        public (bool newBitmapCreated, ImageFormat imageFormat) ConvertAndSaveOutput(Bitmap bitmap, string contentType, Stream output)
        {
            bitmap.Save(output, ImageFormat.Jpeg);
            return (false, ImageFormat.Jpeg);
        }
    }
}
