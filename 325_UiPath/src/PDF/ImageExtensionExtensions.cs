/*
 * Translates the ImageExtension enum into System.Drawing image formats through a fixed lookup
 * table.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace UiPath.PDF
{
    internal static class ImageExtensionExtensions
    {
        public static readonly Dictionary<ImageExtension, ImageFormat> ExtensionToFormat = new Dictionary<ImageExtension, ImageFormat>()
        {
            { ImageExtension.PNG, ImageFormat.Png },
            { ImageExtension.JPEG, ImageFormat.Jpeg },
            { ImageExtension.TIFF, ImageFormat.Tiff },
            { ImageExtension.BMP, ImageFormat.Bmp },
            { ImageExtension.GIF, ImageFormat.Gif }
        };
        
        public static ImageFormat ToImageFormat(this ImageExtension imageExtension)
        {
            // Any value without a table entry, for instance an integer cast to the enum, falls
            // back to PNG instead of throwing.
            return ExtensionToFormat.TryGetValue(imageExtension, out var format) ? format : ImageFormat.Png;
        }
    }
}
