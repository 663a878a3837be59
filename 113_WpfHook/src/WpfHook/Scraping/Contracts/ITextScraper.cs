namespace WpfHook.Scraping.Contracts
{
    /// <summary>Turns an object (a cell, an item, a header) into its text.</summary>
    interface ITextScraper
    {
        string ScrapeObject(object obj);
    }
}
