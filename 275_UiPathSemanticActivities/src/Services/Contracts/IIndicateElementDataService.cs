using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Builds the indicated data of a copy or paste from what the user gave: a UI node, a file, a file's content or text.
/// </summary>
internal interface IIndicateElementDataService
{
    Task<IndicateElementData> SelectFromNodeAsync(IUiNodeX node, IUiNodeX appNode, SingleInputType singleInputType, bool isRegionSelect, Operation operation, CancellationToken token);

    Task<IndicateElementData> SelectFromFilePathAsync(string filePath, CancellationToken token);

    Task<IndicateElementData> SelectFromBase64Async(string base64, FileType fileType, CancellationToken token);

    IndicateElementData SelectFromTextAsync(string text, CancellationToken token);
}
