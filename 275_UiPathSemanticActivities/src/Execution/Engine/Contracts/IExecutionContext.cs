using UiPath.Semantic.Activities.Collection;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

/// <summary>
/// Represents the execution context. Contains details that will be required in the current and following executions. 
/// </summary>
internal interface IExecutionContext
{
    /// <summary>
    /// Gets the service resolver used to resolve services during execution.
    /// </summary>
    IServiceResolver ServiceResolver { get; }

    /// <summary>
    /// Gets whether or not the target app is a browser. This is a shortcut to avoid querying for this information with every call.
    /// </summary>
    bool IsBrowser { get; }

    /// <summary>
    /// Gets the type of the browser for the current target node, <see cref="NBrowserType.None"/> if not a browser is detected.
    /// This is a shortcut to avoid querying for this information with every call.
    /// </summary>
    NBrowserType BrowserType { get; }

    /// <summary>
    /// Gets the application that the target node belongs to.
    /// </summary>
    IUiNodeX TargetApp { get; }

    /// <summary>
    /// Gets the target node where the value will be set.
    /// </summary>
    IUiNodeX TargetNode { get; set; }

    /// <summary>
    /// Gets the label node for the current target value.
    /// </summary>
    IUiNodeX LabelNode { get; }

    /// <summary>
    /// Gets the input method that will be used for the parent node of the target to get focused. 
    /// </summary>
    InputMethod InputMethod { get; }

    /// <summary>
    /// Gets the schema matching for the field that is currently being processed.
    /// </summary>
    SchemaMatchingElement Matching { get; }

    /// <summary>
    /// Gets the window handles to suppress focus for, if supported. 
    /// </summary>
    nint[] WindowHandles { get; }

    /// <summary>
    /// Gets a callback to get notified when something interesting happens during the execution.
    /// </summary>
    IExecutionCallback Callback { get; }

    /// <summary>
    /// A typed Dictionary used as a blackboard between strategies and transitions for the execution of the current form field. 
    /// </summary>
    ITypedBagContainer TypedBag { get; }

    /// <summary>
    /// What the dropdown steps hand on to each other: the options read and the option node to click.
    /// </summary>
    DropdownData DropdownData { get; }
}
