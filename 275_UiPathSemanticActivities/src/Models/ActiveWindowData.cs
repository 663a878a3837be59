using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The window (or browser tab) that was active when the user asked to copy or paste: its node, the node of its
/// application, what kind of input it is and how it was found.
/// </summary>
internal class ActiveWindowData
{
    public IUiNodeX Node { get; init; }

    public IUiNodeX ApplicationNode { get; init; }

    public SingleInputType SingleInputType { get; init; }

    public SelectionResultCode ResultCode { get; init; }

    public bool IsTextBox { get; init; }

    /// <summary>An application that has its own integration (and is not read as a plain window); None for others.</summary>
    public SpecializedApp SpecializedApp { get; init; }
}

/// <summary>
/// The focused window that a trigger reported: the active window data with its process and handle.
/// </summary>
internal class FocusedNodeResult : ActiveWindowData
{
    public string ProcessName { get; init; }

    public IntPtr WindowHandle { get; init; }

    public bool IsTriggerSource { get; init; }
}
