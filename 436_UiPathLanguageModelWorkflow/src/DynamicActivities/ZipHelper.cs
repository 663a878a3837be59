/*
 * Packs text as UTF-8, GZip-compressed and Base64-encoded, and unpacks it again. The two methods
 * are inverses, so for any string ZipBase64ToString(StringToZipBase64(s)) equals s.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UiPath.LanguageModel.Workflow.DynamicActivities;

internal static class ZipHelper
{
    public static string StringToZipBase64(string input)
    {
        byte[] compressed;
        using (var source = new MemoryStream(Encoding.UTF8.GetBytes(input)))
        using (var target = new MemoryStream())
        {
            // The GZip stream must be disposed before ToArray, so its final block and footer are
            // written into target.
            using (var gzip = new GZipStream(target, CompressionMode.Compress))
            {
                source.CopyTo(gzip);
            }

            compressed = target.ToArray();
        }

        return Convert.ToBase64String(compressed);
    }

    public static string ZipBase64ToString(string input)
    {
        // Input that is not Base64 throws FormatException, and Base64 that is not GZip data fails
        // during decompression.
        using var source = new MemoryStream(Convert.FromBase64String(input));
        using var target = new MemoryStream();
        using (var gzip = new GZipStream(source, CompressionMode.Decompress))
        {
            gzip.CopyTo(target);
        }

        return Encoding.UTF8.GetString(target.ToArray());
    }
}
