using UiPath.Semantic.Activities.Services;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Represents cache stored for a DOM recovery, containing Element definitions.
/// </summary>
internal record DOMRecoveryCache
{
    /// <summary>
    /// List of element definitions.
    /// </summary>
    public ElementDefinition[] ElementDefinitions { get; init; }
}
