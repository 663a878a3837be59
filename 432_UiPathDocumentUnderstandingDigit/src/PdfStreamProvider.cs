using System.IO;

namespace UiPath.DocumentUnderstanding.Digitizer
{
    /// <summary>
    /// Stream manager over plain memory streams; the capacity must fit in an int.
    /// </summary>
    internal sealed class PdfStreamProvider : IStreamManager
    {
        public Stream GetStream(long capacity)
        {
            return new MemoryStream((int)capacity);
        }

        public void Dispose()
        {
        }
    }
}
