namespace UiPath.Solution.Common.Commands;

/// <summary>
/// A package that an operation produced: its id, version and the path of the .nupkg file.
/// </summary>
public record NugetPackage(string Id, string Version, string Path);
