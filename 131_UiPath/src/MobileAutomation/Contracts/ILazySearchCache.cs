/*
 * Contract that supplies a search with an application node and its area, async screenshots of the
 * app or of a client region, and OCR or native scrape results.
 */
using System.Drawing;
using System.Threading.Tasks;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Actions;

namespace UiPath.MobileAutomation.Contracts
{
    internal interface ILazySearchCache
    {
        IUiNodeMobile Application { get; }

        Rectangle ApplicationArea { get; }

        Task<Image> GetApplicationScreenshotAsync();

        Task<Image> GetScreenshotAsync(Rectangle clientRegion);

        Task<ScrapeResultModel> GetOcrResultAsync();

        Task<ScrapeResultModel> GetNativeScrapingResultAsync();
    }
}
