namespace UiPath.Semantic.Activities.Execution.Engine.Models;

/// <summary>
/// Represents possible result categories for opening a dropdown.
/// </summary>
internal enum DropdownOpenResult
{
    /// <summary>
    /// Represents a failed open operation.
    /// </summary>
    Failed,

    /// <summary>
    /// Represents a successful open operation where the dropdown list appears.
    /// </summary>
    Opened,

    /// <summary>
    /// Represents a successful open operation where the value was auto-selected by the client.
    /// </summary>
    AutoSelected,

    /// <summary>
    /// Represents an open operation that the field did not react to (typing changed nothing).
    /// </summary>
    Locked
}
