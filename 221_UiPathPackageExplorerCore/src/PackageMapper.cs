using System.Collections.Generic;
using System.Linq;
using UiPath.PackageExplorer.Core.Models;

namespace UiPath.PackageExplorer.Core;

/// <summary>
/// Map between package variants from different namespaces
/// </summary>
public static class PackageMapper
{
    /// <summary>
    /// Maps an <see cref="Package"/> to an <see cref="UiPath.NuGet.Package"/>
    /// </summary>
    public static UiPath.NuGet.Package Map(this Package package)
    {
        // Keeps only id and version; no other member of the source is carried over.
        return new(package.Id, package.Version);
    }

    /// <summary>
    /// Maps an <see cref="UiPath.NuGet.Package"/> to an <see cref="Package"/>
    /// </summary>
    public static Package Map(this UiPath.NuGet.Package package)
    {
        return new()
        {
            Id = package.Id,
            Version = package.Version,
        };
    }

    /// <summary>
    /// Maps <see cref="Package"/>s to <see cref="UiPath.NuGet.Package"/>s
    /// </summary>
    public static IEnumerable<UiPath.NuGet.Package> Map(this IEnumerable<Package> packages)
    {
        // A null sequence maps to an empty one, so callers can chain without null checks; mapping
        // is deferred until enumeration.
        return packages?.Select(mp => Map(mp)) ?? Enumerable.Empty<UiPath.NuGet.Package>();
    }

    /// <summary>
    /// Maps <see cref="UiPath.NuGet.Package"/>s to <see cref="Package"/>s
    /// </summary>
    public static IEnumerable<Package> Map(this IEnumerable<UiPath.NuGet.Package> packages)
    {
        // Null input gives an empty sequence; the projection is lazy and re-runs on each
        // enumeration.
        return packages?.Select(np => Map(np)) ?? Enumerable.Empty<Package>();
    }
}
