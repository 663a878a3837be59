namespace UiPath.Studio.Contracts.Desktop.Solutions;

/// <summary>
/// A resource (asset, queue, entity, connection) listed in a solution; Kind names which.
/// </summary>
public sealed class SolutionResource
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string? Kind { get; set; }
}
