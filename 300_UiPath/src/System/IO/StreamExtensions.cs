namespace System.IO;

internal static class StreamExtensions
{
#if NET6_0_OR_GREATER
    public const int DefaultCopyBufferSize = 81920;
#endif
}
