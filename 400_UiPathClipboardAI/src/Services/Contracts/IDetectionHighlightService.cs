using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Detection highlight service
/// </summary>
internal interface IDetectionHighlightService
{
    /// <summary>
    /// Highlights elements for live extraction
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    Task HighlightElementsAsync(HighlightElementsRequest request);
}
