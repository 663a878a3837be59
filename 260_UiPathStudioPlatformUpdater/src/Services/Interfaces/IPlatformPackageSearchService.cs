using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Platform.Updater.Models;

namespace UiPath.Studio.Platform.Updater.Services.Interfaces;

/// <summary>
/// Defines behavior for searching platform packages
/// </summary>
public interface IPlatformPackageSearchService
{
    /// <summary>
    /// Search for a package based on the package id
    /// </summary>
    Task<IReadOnlyCollection<PackageSearchResult>> Search(string packageId, CancellationToken ct);
}
