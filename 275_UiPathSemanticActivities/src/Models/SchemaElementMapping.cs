namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// One saved mapping of a source element to a target element, by their identifiers: the source's query,
/// transformation and date format, and whether the user turned the mapping off.
/// </summary>
internal class SchemaElementMapping
{
    public string? Source { get; init; }

    public string? Query { get; init; }

    public string? Transformation { get; init; }

    public string? DateFormat { get; init; }

    public string? Target { get; init; }

    public bool IsDisabled { get; init; }
}
