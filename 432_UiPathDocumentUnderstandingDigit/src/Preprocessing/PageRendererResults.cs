using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace UiPath.DocumentUnderstanding.Digitizer.Preprocessing
{
    /// <summary>
    /// Kind of input a page was rendered from.
    /// </summary>
    internal enum ResourceType
    {
        Image,
        Pdf
    }

    /// <summary>
    /// A rendered page: the image stream and its bitmap, the size of the original page, the scale
    /// the page was drawn at, the kind of input and the image format.
    /// </summary>
    internal sealed class PageRendererResults : IDisposable
    {
        private Bitmap _bitmap;

        public PageRendererResults(Stream stream, Size originalImageSize, double scale, string correlationId,
            ResourceType type, ImageFormat imageFormat, int pageNumber)
        {
            Stream = stream;
            OriginalImageSize = originalImageSize;
            Scale = scale;
            CorrelationId = correlationId;
            Type = type;
            ImageFormat = imageFormat;
            PageNumber = pageNumber;
        }

        public Stream Stream { get; }
        public Size OriginalImageSize { get; }
        public double Scale { get; }
        public string CorrelationId { get; }
        public ResourceType Type { get; }
        public ImageFormat ImageFormat { get; }
        public int PageNumber { get; }

        /// <summary>
        /// Decoded from the stream on first use and kept until the results are disposed.
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                if (_bitmap == null)
                {
                    Stream.Seek(0, SeekOrigin.Begin);
                    _bitmap = new Bitmap(Stream);
                }
                return _bitmap;
            }
        }

        public void Dispose()
        {
            _bitmap?.Dispose();
            Stream?.Dispose();
        }
    }
}
