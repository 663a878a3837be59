namespace UiPath.ResourceBuilder.Models;

/// <summary>
/// Flat resource row listed in a solution.
/// </summary>
public class SolutionResourceEntity
{
    public required string Key { get; set; }
    public required string Name { get; set; }
    public required string Kind { get; set; }
    public required string ApiVersion { get; set; }
    public string? Type { get; set; }

    public string? ResourceKindDisplayName { get; set; }

    /// <summary>
    /// Flag to indicate if resource is part of this solution.
    /// </summary>
    public bool LocalProjectResource { get; set; }
}
