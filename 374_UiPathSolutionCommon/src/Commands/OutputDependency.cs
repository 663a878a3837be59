namespace UiPath.Solution.Common.Commands;

/// <summary>
/// A dependency of an output package, by package id and version.
/// </summary>
public class OutputDependency
{
    public required string Id { get; set; }
    public string Version { get; set; }
}
