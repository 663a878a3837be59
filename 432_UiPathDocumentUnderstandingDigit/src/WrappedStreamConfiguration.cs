/*
 * Pairs one stream manager with Docotic PDF options whose stream provider wraps that same manager,
 * so both the PDF library and the other code take streams from a single source. Instances are
 * built only through Create, and InMemoryStreamConfiguration is the shared instance built from
 * PdfStreamProvider.
 */
using BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer
{
    internal class WrappedStreamConfiguration
    {
        public static readonly WrappedStreamConfiguration InMemoryStreamConfiguration =
            Create(new PdfStreamProvider());

        private IStreamManager _streamManager;
        private PdfConfigurationOptions _options;
        private WrappedStreamConfiguration() { }

        internal static WrappedStreamConfiguration Create(IStreamManager manager)
        {
            return new WrappedStreamConfiguration
            {
                _streamManager = manager,
                _options = PdfConfigurationOptions.CreateWithStreamProvider(new DocoticStreamProvider(manager))
            };
        }

        internal IStreamManager AsStreamManager()
        {
            return _streamManager;
        }

        internal PdfConfigurationOptions AsPdfOptions()
        {
            return _options;
        }
    }
}
