using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Execution.Services.Contracts;

/// <summary>
/// Defines a service to provide execution specific actions.
/// </summary>
internal interface IExecutionActionService
{
    /// <summary>
    /// Opens a drop down field using the candidate <c>context.TargetNode</c> as the dropdown node candidate.
    /// If execution fails using the candidate dropdown node, <c>context.LabelNode</c> of the given context is also attempted using "Alt+Down" as the key combination.
    /// </summary>
    /// <param name="context">Form field context.</param>
    Task<bool> TryOpenDropDownAsync(IExecutionContext context, CancellationToken token);

    /// <summary>
    /// Presses the ESC button to clear any unintended focus or open popups that we might have triggered with our actions.
    /// NOTE: Has no effect currently if the resulting UI does not respond to Native ESC button press events.
    /// </summary>
    Task TryClearFocusAsync(IExecutionContext context, CancellationToken token);

    /// <summary>
    /// Replaces a target that is no longer valid with the focused node (null when nothing has focus).
    /// </summary>
    void RefreshTargetIfNeeded(IExecutionContext context);

    /// <summary>
    /// The options flags select whether to click and clear before typing.
    /// </summary>
    Task<bool> TypeAsync(IExecutionContext context, string value, TypeOptions options, CancellationToken token);

    /// <summary>
    /// Clicks at the position plus the offset before typing.
    /// </summary>
    Task<bool> TypeAsync(IExecutionContext context, string value, TypeOptions options, NPosition clickPosition, int offset = 0, CancellationToken token = default);

    /// <summary>
    /// Clicks the node with the given input method; returns false on failure.
    /// </summary>
    Task<bool> ClickAsync(IUiNodeX node, InputMethod inputMethod, CancellationToken token);

    /// <summary>
    /// The X and Y offsets are relative to the given position.
    /// </summary>
    Task<bool> ClickAsync(IUiNodeX node, InputMethod inputMethod, NPosition offsetPosition, float offsetX, float offsetY, CancellationToken token);

    /// <summary>
    /// Returns false if the checkbox could not be checked.
    /// </summary>
    Task<bool> CheckAsync(IExecutionContext context, CancellationToken token);

    /// <summary>
    /// Selects a web option inside the dependency <c>callback</c> which implements UI specific behaviors for Standard dropdown lists.
    /// </summary>
    Task<bool> SelectWebItemAsync(IExecutionContext context, IWebDropdownSelectCallback callback, CancellationToken token);

    /// <summary>
    /// A null date is allowed by the signature.
    /// </summary>
    Task<bool> TryExecuteDatepickerUsingCalendarAsync(IExecutionContext context, DateTime? dateTime, CancellationToken token);
}

/// <summary>
/// Flags enum, so values can be combined; All equals ClickBefore plus ClearBefore, which is 3.
/// </summary>
[Flags]
internal enum TypeOptions
{
    None = 0,
    ClickBefore = 1,
    ClearBefore = 2,
    All = 3,

    /// <summary>
    /// Types through window messages, whatever the context's input method is.
    /// </summary>
    SendWindowMessages = 4
}
