/*
 * Maps a file path's extension to a System.Drawing ImageFormat by reflection. The extension is
 * trimmed and lowercased, and known aliases are rewritten. The result is then looked up as a
 * static property name on ImageFormat.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using UiPath.PDF.Properties;

namespace UiPath.PDF.Extensions
{
    internal static class StringExtensions
    {
        public static ImageFormat ExtractImageFormat(this string filePath)
        {
            var extension = Path.GetExtension(filePath);

            if (string.IsNullOrWhiteSpace(extension))
            {
                throw new ArgumentException(UiPath_PDFs.MissingExtensionException, nameof(filePath));
            }

            extension = extension.Trim().ToLower();
            
            // ".jpg" and ".tif" are rewritten because the ImageFormat properties are named Jpeg
            // and Tiff.
            if (string.Equals(extension, ".jpg", StringComparison.InvariantCultureIgnoreCase))
                extension = ".jpeg";

            if(string.Equals(extension,".tif", StringComparison.InvariantCultureIgnoreCase))
                extension = ".tiff";

            extension = extension.Substring(1);
            // The dot is dropped and the first letter is capitalised to match the property name,
            // e.g. ".png" becomes "png" and then "Png", which resolves ImageFormat.Png.
            extension = $"{char.ToUpper(extension[0])}{extension.Substring(1)}";

            var propertyInfo = typeof(ImageFormat).GetProperty(extension);

            // The lookup is case-sensitive, so an extension with no matching property, such as
            // ".txt", is rejected here.
            if (propertyInfo == null)
            {
                throw new ArgumentException(UiPath_PDFs.InvalidImageExtensionException);
            }

            return (ImageFormat)propertyInfo.GetValue(null, null);
        }
    }
}
