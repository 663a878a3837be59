using System.Threading.Tasks;

using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

internal partial class AppPreviewViewModel
{
    /// <summary>
    /// The preview image: the first (scaled) image of what was copied; it stays null when there is none or the read
    /// fails or is cancelled.
    /// </summary>
    private async Task ComputeImageAsync(IndicateElementData indicateData)
    {
        try
        {
            var images = await _indicatedDataService.GetFirstImageAsync(indicateData, true, _cancellationToken);
            ImageBase64 = images?.FirstOrDefault()?.Base64;
        }
        catch (Exception)
        {
            ImageBase64 = null;
        }
    }

    /// <summary>The icon of the copied application (or web site); null when it can't be had.</summary>
    private async Task ComputeIconAsync(IndicateElementData indicateData)
    {
        try
        {
            IconBase64 = await _applicationIconProvider.GetIconBase64Async(indicateData.Node, indicateData.BrowserType, indicateData.Url);
        }
        catch (Exception)
        {
            IconBase64 = null;
        }
    }
}
