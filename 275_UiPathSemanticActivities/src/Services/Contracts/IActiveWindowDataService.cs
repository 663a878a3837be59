using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Describes the active window of a node (its application node and input kind); null when there is nothing to add.
/// </summary>
internal interface IActiveWindowDataService
{
    Task<ActiveWindowData?> GetActiveWindowDataAsync(IUiNodeX node, CancellationToken token);
}
