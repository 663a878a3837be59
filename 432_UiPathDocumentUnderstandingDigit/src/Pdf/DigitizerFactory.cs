namespace UiPath.DocumentUnderstanding.Digitizer.Pdf
{
    /// <summary>
    /// Entry point to the digitizer's processors.
    /// </summary>
    public sealed class DigitizerFactory
    {
        public static DigitizerFactory Instance { get; } = new DigitizerFactory();

        private DigitizerFactory()
        {
        }

        public IPdfProcessor GetPdfProcessor()
        {
            return new DocoticPdfProcessor(WrappedStreamConfiguration.InMemoryStreamConfiguration);
        }
    }
}
