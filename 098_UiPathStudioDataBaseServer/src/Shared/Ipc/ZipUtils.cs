/*
 * Gzip-compresses and decompresses whole byte arrays in memory.
 */
using System.IO;
using System.IO.Compression;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public static class ZipUtils
    {
        public static byte[] Unzip(byte[] bytes)
        {
            using (var ms = new MemoryStream())
            {
                using (var stream = new MemoryStream(bytes))
                {
                    // Disposing this gzip stream also disposes the source stream, but the output
                    // stream ms is separate and stays readable.
                    using (var zs = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        zs.CopyTo(ms);
                    }
                    ms.Seek(0, SeekOrigin.Begin);
                    return ms.ToArray();
                }
            }
        }

        public static byte[] Zip(byte[] input)
        {
            using (var memoryStream = new MemoryStream(input))
            {
                using (var ms = new MemoryStream())
                {
                    // leaveOpen keeps ms usable after the gzip stream is disposed. Disposal is
                    // what writes the final compressed block, so ms is read only after this using
                    // ends.
                    using (var zs = new GZipStream(ms, CompressionMode.Compress, true))
                    {
                        memoryStream.CopyTo(zs);
                    }
                    ms.Seek(0, SeekOrigin.Begin);
                    return ms.ToArray();
                }
            }
        }
    }
}
