namespace UiPath.OCR.Contracts.Scrape
{
    /// <summary>
    /// Factory class for OCR-based <see cref="ScrapeEngineBase"/> instances
    /// </summary>
    public abstract class OCRScrapeFactory
    {
        /// <summary>
        /// Creates the scrape engine for the specified usage.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <returns>A <see cref="OCRScrapeBase">OCRScrapeBase</see> instance</returns>
        public abstract OCRScrapeBase CreateEngine(ScrapeEngineUsages usage);
    }
}
