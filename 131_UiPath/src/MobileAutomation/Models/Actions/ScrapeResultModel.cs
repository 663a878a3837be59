namespace UiPath.MobileAutomation.Models.Actions
{
    /// <summary>
    /// Result of an OCR or native scrape of the application.
    /// </summary>
    public class ScrapeResultModel
    {
    }
}
