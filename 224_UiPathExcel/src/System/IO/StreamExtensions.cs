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
  }
}
