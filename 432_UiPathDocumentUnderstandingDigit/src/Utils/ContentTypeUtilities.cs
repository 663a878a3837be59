using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    /// <summary>
    /// Content types of the documents that the digitizer reads.
    /// </summary>
    internal static class ContentTypeUtilities
    {
        public const string PdfContentType = "application/pdf";
        public const string PngContentType = "image/png";
        public const string JpegContentType = "image/jpeg";
        public const string TiffContentType = "image/tiff";
        public const string BmpContentType = "image/bmp";
        public const string GifContentType = "image/gif";

        private static readonly string[] s_validImageTypes =
        {
            PngContentType, JpegContentType, TiffContentType, BmpContentType, GifContentType
        };

        /// <summary>
        /// Prefix match, so "image/png; charset=x" is an image type too.
        /// </summary>
        public static bool IsValidImageType(string contentType)
        {
            Check.NotNull(contentType, nameof(contentType));
            return s_validImageTypes.Any(c => contentType.StartsWith(c, StringComparison.InvariantCultureIgnoreCase));
        }

        public static bool IsPdfType(string contentType)
        {
            return contentType.Equals(PdfContentType, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CompareStringsCaseInsensitive(string first, string second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The content type of the format the image was decoded from.
        /// </summary>
        /// <exception cref="NotSupportedException">The image is in none of the supported formats.</exception>
        public static string ExtractContentTypeFromImageObject(Image image)
        {
            var format = image.RawFormat;
            if (ImageFormat.Png.Equals(format)) return PngContentType;
            if (ImageFormat.Jpeg.Equals(format)) return JpegContentType;
            if (ImageFormat.Tiff.Equals(format)) return TiffContentType;
            if (ImageFormat.Bmp.Equals(format) || ImageFormat.MemoryBmp.Equals(format)) return BmpContentType;
            if (ImageFormat.Gif.Equals(format)) return GifContentType;
            throw new NotSupportedException("The image is not encoded in one of the supported image formats (" +
                                            string.Join(", ", s_validImageTypes) + ")");
        }
    }
}
