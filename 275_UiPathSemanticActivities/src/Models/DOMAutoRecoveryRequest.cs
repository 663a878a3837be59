using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Represents a DOM auto recovery request.
/// </summary>
internal record DOMAutoRecoveryRequest
{
    /// <summary>
    /// Target node which needs to be recovered.
    /// </summary>
    public IUiNodeX TargetNode { get; init; }

    /// <summary>
    /// Browser type on which the <see cref="TargetNode"/> is located.
    /// </summary>
    public NBrowserType BrowserType { get; init; }

    /// <summary>
    /// Elements left available in the DOM, usually not yet added to another item.
    /// </summary>
    public IReadOnlyList<SchemaMatchingElement> RemainingElements { get; init; }

    /// <summary>
    /// Optional DOM recovery cache, used to provide clarity over which field it needs to recover.
    /// </summary>
    public DOMRecoveryCache RecoveryCache { get; set; }
}
