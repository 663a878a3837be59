using System;
using System.IO;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization
{
    /// <summary>
    /// A document or one of its pages: its stream, content type, id and zero-based page number.
    /// </summary>
    internal sealed class Content : IDisposable
    {
        private readonly bool _disposeStream;

        /// <param name="disposeStream">Disposing the content disposes the stream too.</param>
        public Content(Stream stream, string contentType, string contentId, int pageNumber, bool disposeStream)
        {
            Stream = Check.NotNull(stream, nameof(stream));
            ContentType = Check.NotNull(contentType, nameof(contentType));
            ContentId = contentId;
            PageNumber = pageNumber;
            _disposeStream = disposeStream;
        }

        public Stream Stream { get; }

        public string ContentType { get; }

        public string ContentId { get; }

        public int PageNumber { get; }

        public void Dispose()
        {
            if (_disposeStream)
            {
                Stream.Dispose();
            }
        }
    }
}
