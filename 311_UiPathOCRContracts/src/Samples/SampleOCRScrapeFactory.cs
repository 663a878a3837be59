/*
 * Supplies the sample scrape engine, wrapping a new sample activity and the requested usage on
 * each call.
 */
using UiPath.OCR.Contracts.Scrape;

namespace UiPath.OCR.Contracts.Samples;

internal class SampleOCRScrapeFactory : OCRScrapeFactory
{
    public override OCRScrapeBase CreateEngine(ScrapeEngineUsages usage)
    {
        return new SampleOCRScrape(new SampleOCRAsyncCodeActivity(), usage);
    }
}
