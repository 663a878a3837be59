/*
 * Produces indicated element data from a file path, base64 content with a file type, plain text, a
 * UI node within its app node, or an on-screen selection that may be a region.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IIndicateElementService
{
    Task<IndicateElementData> SelectFromFilePathAsync(string filePath, CancellationToken token);

    Task<IndicateElementData> SelectFromBase64Async(string base64, FileType fileType, CancellationToken token);

    /// <summary>
    /// Returns the data directly rather than as a Task, though it takes a cancellation token.
    /// </summary>
    IndicateElementData SelectFromTextAsync(string text, CancellationToken token);

    Task<IndicateElementData> SelectFromNodeAsync(IUiNodeX node, IUiNodeX appNode, SingleInputType singleInputType, Operation operation, CancellationToken token);

    Task<IndicateElementData> SelectFromScreenAsync(ISelectionCallback callback, Operation operation, bool isRegionSelect, CancellationToken token);
}
