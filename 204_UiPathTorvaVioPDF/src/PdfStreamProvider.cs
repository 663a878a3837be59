/*
 * Supplies the PDF library with in-memory streams for its temporary data. A single shared
 * configuration instance built around this provider is passed to every PdfDocument opened in these
 * files. The requested capacity is narrowed to int for the MemoryStream.
 */
using System.IO;
using BitMiracle.Docotic.Pdf;

namespace UiPath.TorvaVio.PDF
{
    internal class PdfStreamProvider : IPdfStreamProvider
    {
        public static readonly PdfConfigurationOptions Configuration = PdfConfigurationOptions.CreateWithStreamProvider(new PdfStreamProvider());

        public Stream GetStream(long capacity)
        {
            return new MemoryStream((int)capacity);
        }

        public void Dispose()
        {
        }
    }
}
