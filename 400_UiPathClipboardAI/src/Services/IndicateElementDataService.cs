using System.Drawing;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Builds what a copy or paste indicated. A UI node gives its application, title, address, browser, area and a
/// screenshot of it; a file gives its path (and its first page); a file's content is first written to a file of its
/// kind; a text gives the text alone.
/// </summary>
internal class IndicateElementDataService : IIndicateElementDataService
{
    private readonly IDriverService _driverService;
    private readonly IScreenshotService _screenshotService;

    public IndicateElementDataService(IDriverService driverService, IScreenshotService screenshotService)
    {
        _driverService = driverService;
        _screenshotService = screenshotService;
    }

    public async Task<IndicateElementData> SelectFromNodeAsync(IUiNodeX node, IUiNodeX appNode, SingleInputType singleInputType, bool isRegionSelect, Operation operation, CancellationToken token)
    {
        var browserType = _driverService.GetBrowserType(appNode ?? node);
        var attributes = await _driverService.GetAttributeAsync<string>(new[] { appNode ?? node }, UiNodeAttribute.Application);
        var titles = await _driverService.GetAttributeAsync<string>(new[] { appNode ?? node }, UiNodeAttribute.Title);
        var urls = browserType == NBrowserType.None
            ? new Dictionary<IUiNodeX, string>()
            : await _driverService.GetAttributeAsync<string>(new[] { appNode ?? node }, UiNodeAttribute.Url);
        token.ThrowIfCancellationRequested();

        using var screenshot = await _screenshotService.TakeScreenshotAsync(node, browserType != NBrowserType.None, hideTopMostAppWindows: true);
        return new IndicateElementData
        {
            Node = node,
            ImageArea = screenshot?.ScreenshotArea ?? _driverService.GetPosition(node, false, false),
            ImageBase64 = screenshot?.Image?.ToBase64(),
            Application = attributes.Values.FirstOrDefault(),
            Title = titles.Values.FirstOrDefault(),
            Url = urls.Values.FirstOrDefault(),
            BrowserType = browserType,
            SingleInputType = singleInputType,
            IsRegion = isRegionSelect
        };
    }

    public Task<IndicateElementData> SelectFromFilePathAsync(string filePath, CancellationToken token)
    {
        if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
        {
            throw new FileNotFoundException("The file to copy from does not exist.", filePath);
        }

        return Task.FromResult(new IndicateElementData
        {
            FilePath = filePath,
            FilePageIndex = 0,
            Application = Path.GetFileName(filePath)
        });
    }

    public Task<IndicateElementData> SelectFromBase64Async(string base64, FileType fileType, CancellationToken token)
    {
        var extension = fileType switch
        {
            FileType.Pdf => ".pdf",
            FileType.Image => ".png",
            FileType.Doc => ".docx",
            _ => ".xlsx"
        };
        var filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        File.WriteAllBytes(filePath, Convert.FromBase64String(base64));
        return SelectFromFilePathAsync(filePath, token);
    }

    public IndicateElementData SelectFromTextAsync(string text, CancellationToken token) => new() { Text = text };
}
