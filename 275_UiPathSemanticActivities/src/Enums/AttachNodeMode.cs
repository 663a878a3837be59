namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// How a helper window follows the UI node it is placed on.
/// </summary>
internal enum AttachNodeMode
{
    /// <summary>Placed once at the node's position, not attached.</summary>
    NeverAttach,

    /// <summary>Attached to the node's application window.</summary>
    Application,

    /// <summary>Attached to the node, following its rectangle as it moves.</summary>
    WeakAttachUpdateRectangle
}
