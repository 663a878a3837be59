/*
 * Holds one document's bytes in memory together with an id and a content type that the private
 * constructor checks against the supported list. The factories either load a file from disk (async
 * or sync) or copy a whole stream. Disk loads derive the type through
 * ContentTypeUtilities.GetContentType from the file extension and, for images, from the decoded
 * bytes. Stream loads take the caller's type as given. The async factories take the id from an
 * OperationContext and check its cancellation token once before reading.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data
{
    internal class Content
    {
        public readonly string ContentId;
        public readonly string ContentType;
        /// <summary>
        /// The array is stored as passed, not copied; GetStream exposes it only through read-only
        /// streams.
        /// </summary>
        private readonly byte[] _buffer;

        public int Length
        {
            get { return _buffer.Length; }
        }

        private Content(string contentId, string contentType, byte[] buffer)
        {
            Check.NotEmpty(contentId, "contentId");
            Check.NotEmpty(contentType, "contentType");
            Check.NotNull(buffer, "buffer");
            Check.Condition(ContentTypeUtilities.IsValidContentType(contentType),
                "Unsupported content type {0}.", contentType);

            _buffer = buffer;
            ContentId = contentId;
            ContentType = contentType;
        }

        public Stream GetStream()
        {
            // The stream is not writable (writable: false), so callers cannot change the stored
            // bytes, and each call gets its own read position.
            return new MemoryStream(_buffer, false);
        }

        public static async Task<Content> GetContentFromDiskAsync(OperationContext context, string path)
        {
            Check.NotNull(context, "context");
            Check.NotEmpty(path, "path");

            // Cancellation is checked only here; the token is not passed to the reads that follow.
            context.CancellationToken.ThrowIfCancellationRequested();

            var fi = new FileInfo(path);
            if (!fi.Exists)
            {
                throw new FileNotFoundException(path);
            }
            
            using (var fs = fi.OpenRead())
            {
                var len = (int) fs.Length;
                var buffer = new byte[len];
                // A single ReadAsync may return fewer bytes than requested, so reads repeat until
                // the buffer is filled.
                await ReadFullyAsync(fs, buffer, len).ConfigureAwait(false);
                // The extension picks the type, but for images the decoded format wins, so
                // "scan.jpg" holding PNG bytes yields "image/png".
                var contentType = ContentTypeUtilities.GetContentType(path, buffer);
                return new Content(context.DocumentId, contentType, buffer);
            }
        }

        public static Content GetContentFromDisk(string documentId, string path)
        {

            Check.NotEmpty(documentId, "documentId");
            Check.NotEmpty(path, "path");

            var fi = new FileInfo(path);
            if (!fi.Exists)
            {
                throw new FileNotFoundException(path);
            }
            
            using (var fs = fi.OpenRead())
            {
                var len = (int)fs.Length;
                var buffer = new byte[len];
                int offset = 0, read;
                // The loop stops once the buffer is full or Read returns 0 at end of file.
                while (offset < len && (read = fs.Read(buffer, offset, len - offset)) > 0)
                {
                    offset += read;
                }
                var contentType = ContentTypeUtilities.GetContentType(path, buffer);
                return new Content(documentId, contentType, buffer);
            }
        }

        public static async Task<Content> CreateContentFromStreamAsync(OperationContext context, Stream stream, string contentType)
        {
            Check.NotNull(context, "context");
            Check.NotNull(stream, "stream");
            Check.NotEmpty(contentType, "contentType");
            Check.Condition(stream.Length <= int.MaxValue, $"Unsupported stream size: {stream.Length}");

            context.CancellationToken.ThrowIfCancellationRequested();

            // Rewinding copies the whole stream whatever its current position, so the stream must
            // be seekable.
            stream.Seek(0, SeekOrigin.Begin);
            var len = (int) stream.Length;
            var buffer = new byte[len];
            await ReadFullyAsync(stream, buffer, len).ConfigureAwait(false);
            return new Content(context.DocumentId, contentType, buffer);
        }

        internal static async Task ReadFullyAsync(Stream stream, byte[] buffer, int len)
        {
            var offset = 0;
            while (offset < len)
            {
                var read = await stream.ReadAsync(buffer, offset, len - offset).ConfigureAwait(false);
                // If the stream ends early, the unread tail of the buffer stays zero-filled.
                if (read == 0)
                {
                    break;
                }
                offset += read;
            }
        }
    }
}
