namespace UiPath.Studio.Contracts.Desktop.Solutions;

/// <summary>
/// A project listed in a solution.
/// </summary>
public sealed class SolutionProject
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }
}
