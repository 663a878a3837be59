/*
 * Maps file extensions and image bytes to MIME strings and answers whether a type is supported.
 * GetContentType first looks up the extension in a case-insensitive table. If the result is an
 * image type, it decodes the bytes with System.Drawing and returns the type of the real encoded
 * format instead. The validity checks match by case-insensitive prefix against fixed arrays.
 * IsPdfType, by contrast, requires an exact match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data
{
    /// <summary>
    /// Internal helper used to enforce document content type rules.
    /// </summary>
    internal static class ContentTypeUtilities
    {
        public const string PdfContentType = "application/pdf";
        public const string PngContentType = "image/png";
        public const string JpegContentType = "image/jpeg";
        public const string TiffContentType = "image/tiff";
        public const string BmpContentType = "image/bmp";
        public const string GifContentType = "image/gif";
        public const string PlainTextContentType = "text/plain";
        public const string ZipContentType = "application/zip";

        const string JsonContentType = "application/json";

        /// <summary>
        /// The list includes JSON and plain text but not zip.
        /// </summary>
        public static IEnumerable<string> SupportedOriginalTypes
        {
            get { return s_validContentTypes; }
        }

        public static bool IsValidImageType(this string contentType)
        {
            Check.NotEmpty(contentType, "contentType");
            // A prefix match, so "image/png; q=1" passes, as does any longer string that starts
            // with one of the five image types.
            return s_validImageTypes.Any(c => contentType.StartsWith(c, StringComparison.InvariantCultureIgnoreCase));
        }

        public static bool IsValidContentType(string contentType)
        {
            Check.NotEmpty(contentType, "contentType");
            return s_validContentTypes.Any(c => contentType.StartsWith(c, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Gets the content type for a path after performing extensions checks.
        /// </summary>
        /// <param name="filePath">path to asset in file system</param>
        /// <returns>content type string for the given file</returns>
        public static string GetContentTypeFromFileName(string filePath)
        {
            Check.NotEmpty(filePath, "filePath");
            var extension = Path.GetExtension(filePath);
            Check.NotEmpty(extension, "extension");
            string contentType;
            // The table ignores case, so "Report.PDF" gives ".PDF", which finds ".pdf"; a name
            // with no dot yields an empty extension, which is handed to the empty check.
            if (!s_mimeTypes.TryGetValue(extension, out contentType))
            {
                throw new NotSupportedException("The extension '" + extension + "' does not have a known content type defined");
            }

            return contentType;
        }

        /// <summary>
        /// Gets the content type for a document after checking the extension and, for images, the encoded image format
        /// </summary>
        /// <param name="fileName">the filename</param>
        /// <param name="content">the content of the document</param>
        /// <returns>the content type of the given document</returns>
        /// <exception cref="NotSupportedException">Content type is not supported</exception>
        public static string GetContentType(string fileName, byte[] content)
        {
            Check.NotEmpty(fileName, "fileName");
            Check.NotEmpty(content, "content");

            var contentType = GetContentTypeFromFileName(fileName);
            // Only image types go on to decoding; PDF, text, JSON and zip are returned from the
            // extension alone.
            if (IsValidImageType(contentType))
            {
                return GetImageContentType(fileName, content);
            }

            return contentType;
        }

        /// <summary>
        /// The bytes are decoded as an image, and RawFormat is compared against five formats in
        /// turn; the first match decides the result.
        /// </summary>
        private static string GetImageContentType(string fileName, byte[] content)
        {
            try
            {
                using(var memoryStream = new MemoryStream(content))
                using (var img = Image.FromStream(memoryStream))
                {
                    if (ImageFormat.Bmp.Equals(img.RawFormat))
                    {
                        return BmpContentType;
                    }

                    if (ImageFormat.Jpeg.Equals(img.RawFormat))
                    {
                        return JpegContentType;
                    }

                    if (ImageFormat.Png.Equals(img.RawFormat))
                    {
                        return PngContentType;
                    }

                    if (ImageFormat.Gif.Equals(img.RawFormat))
                    {
                        return GifContentType;
                    }

                    if (ImageFormat.Tiff.Equals(img.RawFormat))
                    {
                        return TiffContentType;
                    }
                }
            }
            catch (Exception ex)
            {
                // Decoding failures are traced with the file name and then rethrown unchanged.
                Trace.TraceError(string.Format("Error determining image mime type for image {0}: {1}", fileName, ex));
                throw;
            }

            // Reached when the bytes decode but as none of the five formats; it is thrown outside
            // the try, so it is not traced.
            throw new NotSupportedException("The file " + fileName + " is not encoded in one of the supported image formats (" +
                    string.Join(", ", s_validImageTypes) + ")");
        }

        public static bool IsPdfType(this string contentType)
        {
            // Unlike the prefix checks, "application/pdf; x" does not count here.
            return contentType.Equals(PdfContentType, StringComparison.OrdinalIgnoreCase);
        }

        private static readonly string[] s_validImageTypes =
        {
            PngContentType, JpegContentType, TiffContentType, BmpContentType, GifContentType
        };

        private static readonly string[] s_validContentTypes =
        {
            PdfContentType, PngContentType, JpegContentType, TiffContentType, BmpContentType, GifContentType, PlainTextContentType,
            JsonContentType
        };

        /// <summary>
        /// ".zip" maps to application/zip, which is absent from s_validContentTypes, so Content's
        /// constructor rejects a type found this way.
        /// </summary>
        private static readonly Dictionary<string, string> s_mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {".bmp", BmpContentType},
            {".gif", GifContentType},
            {".jpe", JpegContentType},
            {".jpeg", JpegContentType},
            {".jpg", JpegContentType},
            {".json", JsonContentType},
            {".pdf", PdfContentType},
            {".png", PngContentType},
            {".tif", TiffContentType},
            {".tiff", TiffContentType},
            {".txt", PlainTextContentType},
            {".zip", ZipContentType},
        };
    }
}
