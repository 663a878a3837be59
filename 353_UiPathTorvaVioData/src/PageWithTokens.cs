/*
 * Stores one page image's bytes along with its token boxes, processing source and optional skew
 * angle. Create copies a stream into memory.
 */
using System.Collections.Immutable;
using System.IO;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Data
{
    internal class PageWithTokens
    {
        public readonly byte[] Page;
        public ImmutableArray<Box> Tokens;
        public readonly ProcessingSource ProcessingSource;
        public readonly float? SkewAngle;

        private PageWithTokens(byte[] page, ImmutableArray<Box> tokens, ProcessingSource processingSource, float? skewAngle)
        {
            Page = page;
            Tokens = tokens;
            ProcessingSource = processingSource;
            SkewAngle = skewAngle;
        }

        public static PageWithTokens Create(Stream stream, ImmutableArray<Box> tokens, ProcessingSource processingSource, float? skewAngle = null)
        {
            return new PageWithTokens(ReadFully(stream), tokens, processingSource, skewAngle);
        }

        private static byte[] ReadFully(Stream input)
        {
            // Needs a seekable stream with a known Length; reads repeat until the buffer is full.
            var buffer = new byte[input.Length];
            input.Seek(0, SeekOrigin.Begin);
            int offset = 0, read;
            while (offset < buffer.Length && (read = input.Read(buffer, offset, buffer.Length - offset)) > 0)
                offset += read;

            return buffer;
        }

        public Stream GetPageStream()
        {
            // The returned stream is writable and wraps the Page array itself, so writes through
            // it change Page.
            return new MemoryStream(Page);
        }
    }
}
