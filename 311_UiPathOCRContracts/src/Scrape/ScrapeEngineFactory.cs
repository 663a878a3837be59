/*
 * Base factory for older scrape engines, where the usage overload ignores usage and defers to the
 * parameterless CreateEngine.
 */
using System;

namespace UiPath.OCR.Contracts.Scrape;

[Obsolete("Please use OCRScrapeFactory")]
public abstract class ScrapeEngineFactory
{
    protected ScrapeEngineFactory() { }

    public virtual ScrapeEngineBase CreateEngine(ScrapeEngineUsages usage)
    {
        return CreateEngine();
    }

    public abstract ScrapeEngineBase CreateEngine();
}
