using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Execution.Services.Contracts;

/// <summary>
/// Lets each UI framework supply its own behavior for opening and choosing options in standard web
/// dropdowns.
/// </summary>
internal interface IWebDropdownSelectCallback
{
    /// <summary>
    /// Defines whether or not the execution should wait for the request debounce (~300ms).
    /// This is used for UI frameworks that take time to respond (such as React, Vue, etc.)
    /// </summary>
    bool ShouldWaitForRequestDebounce { get; }

    /// <summary>
    /// Defines whether or not the field value should be cleared before entering the text.
    /// Some UI elements prepopulate their fields with a default value, which needs to cleared to avoid issues further in the execution.
    /// </summary>
    bool ClearBeforeTyping { get; }

    /// <summary>
    /// Defines whether or not dynamic options element virtualization is used.
    /// <br/>
    /// When set to <c>true</c>, the execution will move the mouse over dropdown options to load new ones before performing any other actions. 
    /// </summary>
    bool UsesItemVirtualization { get; }

    /// <summary>
    /// The runId identifies the current run; AutoSelected means no option needs to be chosen.
    /// </summary>
    Task<DropdownOpenResult> OpenDropdownAsync(IExecutionContext context, string runId, CancellationToken token);

    /// <summary>
    /// Returns false if the option could not be selected.
    /// </summary>
    Task<bool> SelectOptionAsync(IUiNodeX dropdownOption, IExecutionContext context, CancellationToken token);
}
