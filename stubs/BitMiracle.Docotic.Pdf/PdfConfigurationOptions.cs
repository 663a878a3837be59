// Stand-in for the PDF library's configuration: the caller's stream provider is kept, while this stand-in
// reads and writes documents through plain byte arrays.
using System;
using System.IO;

namespace BitMiracle.Docotic.Pdf
{
    public interface IPdfStreamProvider : IDisposable
    {
        Stream GetStream(long capacity);
    }

    public sealed class PdfConfigurationOptions
    {
        private PdfConfigurationOptions(IPdfStreamProvider streamProvider)
        {
            StreamProvider = streamProvider;
        }

        public IPdfStreamProvider StreamProvider { get; }

        public static PdfConfigurationOptions CreateWithStreamProvider(IPdfStreamProvider streamProvider) =>
            new PdfConfigurationOptions(streamProvider);
    }
}
