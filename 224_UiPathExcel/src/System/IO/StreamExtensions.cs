using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace System.IO
{
  internal static class StreamExtensions
  {
    /// <summary>
    /// Buffer of 81920 bytes, which keeps each buffer below the large object heap threshold of
    /// 85000 bytes.
    /// </summary>
    public const int DefaultCopyBufferSize = 81920;

    /// <summary>
    /// Reads the stream from its position to its end, bufferSize bytes at a time.
    /// </summary>
    public static byte[] ReadToEnd(this Stream stream, int bufferSize = DefaultCopyBufferSize)
    {
      using (var memoryStream = new MemoryStream())
      {
        stream.CopyTo(memoryStream, bufferSize);
        return memoryStream.ToArray();
      }
    }
  }
}
