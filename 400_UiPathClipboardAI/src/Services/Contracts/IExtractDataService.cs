using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Client.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Defines a contract for the service responsible for data extraction for a destination element.
/// </summary>
internal interface IExtractDataService
{
    /// <summary>
    /// Extracts data for a destination element.
    /// </summary>
    /// <param name="appNode">The current application node.</param>
    /// <param name="owner">The owner.</param>
    /// <param name="callback">The progress callback.</param>
    /// <param name="token">The cancellation token.</param>
    Task<IndicateElementData> ExtractDataAsync(IUiNodeX appNode, IWindow owner, IProgressCallback callback, CancellationToken token);
}
