using System.Collections.Generic;
using UiPath.Studio.App.PackageExplorer;
using NuGet.Versioning;

namespace UiPath.Studio.Platform.Updater.Models;

/// <summary>
/// Holds the result from a package search operation
/// </summary>
public sealed class PackageSearchResult
{
    /// <summary>
    /// Files is left unset here and may be null until filled in after the search.
    /// </summary>
    public PackageSearchResult(string packageId, NuGetVersion version, IFeed feed)
    {
        PackageId = packageId;
        Version = version;
        Feed = feed;
    }

    /// <summary>
    /// Package id
    /// </summary>
    public string PackageId { get; }

    /// <summary>
    /// Package version
    /// </summary>
    public NuGetVersion Version { get; }

    /// <summary>
    /// Feed the package was found in
    /// </summary>
    public IFeed Feed { get; }

    /// <summary>
    /// Relative paths of files found in the package
    /// </summary>
    public IReadOnlyCollection<string> Files { get; set; }
}
