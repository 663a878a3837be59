/*
 * Defines the 1 MiB size that the chunked stream uses both to allocate its buffers and to index
 * them.
 */
namespace UiPath.CVLocalServer.Core
{
    public static class Utils
    {
        internal const int ChunkSize = 1024 * 1024;
    }
}
