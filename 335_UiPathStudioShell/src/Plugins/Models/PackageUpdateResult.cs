using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.App.Plugins.Models;

/// <summary>
/// The outcome of a plug-in package update: on success the requested packages that were installed, else the ones
/// that were refused.
/// </summary>
public class PackageUpdateResult
{
    public bool Success { get; set; }

    public IEnumerable<ProjectPackage> InstalledPackages { get; set; } = Enumerable.Empty<ProjectPackage>();

    public IEnumerable<ProjectPackage> RefusedPackages { get; set; } = Enumerable.Empty<ProjectPackage>();
}
