/*
 * Wraps an OCRScrapeFactory so it can sit among ScrapeEngineFactory instances, forwarding engine
 * creation to it.
 */
using UiPath.OCR.Contracts.Scrape;

namespace UiPath.OCR.Contracts.Legacy
{
    internal class OCRScrapeFactoryAdapter : ScrapeEngineFactory
    {
        private readonly OCRScrapeFactory _ocrScrapeFactory;

        public OCRScrapeFactoryAdapter(OCRScrapeFactory ocrScrapeFactory)
        {
            _ocrScrapeFactory = ocrScrapeFactory;
        }

        public override ScrapeEngineBase CreateEngine()
        {
            // The parameterless overload forwards ScrapeEngineUsages.Unknown, because the wrapped
            // factory only accepts a usage.
            return _ocrScrapeFactory.CreateEngine(ScrapeEngineUsages.Unknown);
        }

        public override ScrapeEngineBase CreateEngine(ScrapeEngineUsages usage)
        {
            return _ocrScrapeFactory.CreateEngine(usage);
        }
    }
}
