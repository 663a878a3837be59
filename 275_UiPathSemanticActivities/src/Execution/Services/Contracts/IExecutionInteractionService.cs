using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Execution.Services.Contracts;

/// <summary>
/// Defines a service to calculate the interactable area and detect the state of a popup over the application UI. 
/// </summary>
internal interface IExecutionInteractionService
{
    /// <summary>
    /// Returns true if the context target node is visible in the app content area.
    /// </summary>
    Task<bool> IsElementVisibleInAppContentAsync(IExecutionContext context);

    /// <summary>
    /// Waits until a popup is gone; returns false if it does not disappear.
    /// </summary>
    Task<bool> WaitPopupDisappearAsync(IExecutionContext context, CancellationToken token);
}
