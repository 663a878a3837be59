/*
 * Picks a package version for each referenced package after a project moves to a new target
 * framework. RetrieveCompatiblePackagesAsync searches the package versions service once per
 * package, using the NewTargetFramework and IsPrereleaseIncluded settings. It passes the returned
 * versions to GetRecommendedVersion and rebuilds each ProjectPackage with the chosen version,
 * keeping the id and runtime behavior. Packages with no newer version, and packages whose lookup
 * throws, are recorded on the telemetry operation, which must already have been started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Versioning;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Shared;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.ProjectCleanup;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services;

internal sealed class MigratedPackageVersionResolver : IMigratedPackageVersionResolver
{
    private readonly IPackageVersionsService _packageVersionsService;
    private readonly IMigrationTelemetryService _migrationTelemetryService;

    public MigratedPackageVersionResolver(
        IPackageVersionsService packageVersionsService,
        IMigrationTelemetryService migrationTelemetryService)
    {
        _packageVersionsService     = packageVersionsService;
        _migrationTelemetryService = migrationTelemetryService;
    }

    /// <summary>
    /// Both properties are copied into every version search, so they must be set before
    /// RetrieveCompatiblePackagesAsync runs; otherwise the search uses false and the enum's
    /// default.
    /// </summary>
    public bool IsPrereleaseIncluded { get; set; }

    public TargetFramework NewTargetFramework { get; set; }

    public async Task<IEnumerable<ProjectPackage>> RetrieveCompatiblePackagesAsync(
        IEnumerable<ProjectPackage> packages,
        CancellationToken cancellationToken = default)
    {
        if (packages is null)
        {
            // A null input yields null rather than an empty list, so callers must handle both.
            return null!;
        }

        var newProjectPackages = new List<ProjectPackage>();

        foreach (var package in packages)
        {
            try
            {
                var packageVersions = await RetrievePackageCompatibleVersionsAsync(package, cancellationToken);

                var (version, result) = GetRecommendedVersion(packageVersions, package.Version);

                // Unresolved packages still go into the output at their old version; only
                // telemetry records them as missing.
                if (result is Result.Unresolved)
                {
                    _migrationTelemetryService.MigrateProjectOperation.AddMissingPackage(package.Id);
                }

                var newPackage = new ProjectPackage(package.Id, version, package.RuntimeBehavior);
                newProjectPackages.Add(newPackage);
            }
            catch (Exception e)
            {
                // Any exception, including one from the search, is logged and the original package
                // is kept unchanged, so one failure does not stop the rest of the list.
                _migrationTelemetryService.MigrateProjectOperation.AddError(package, e);
                e.Trace();
                newProjectPackages.Add(package);
            }
        }

        return newProjectPackages;
    }

    private static (string, Result) GetRecommendedVersion(IEnumerable<IPackageInfo> packages, string oldVersion) //Search for a similar version
    {
        //If identical package is found it is kept
        if (packages.Any(p => p.Version == oldVersion))
        {
            return (oldVersion, Result.Same);
        }

        // Parse throws on a version string NuGet cannot read; the caller's catch then keeps the
        // package at its old version.
        var oldVer = NuGetVersion.Parse(oldVersion);

        // Only strictly newer versions count. The query is deferred, so the Any, First and
        // TakeWhile calls below each re-run it.
        var newVersions = packages
            .Select(v => NuGetVersion.Parse(v.Version))
            .Where(v => v > oldVer)
            .OrderBy(v => v);
           
        //If all versions are smaller or no higher version can be found, old version is kept
        if (!newVersions.Any())
        {
            return (oldVersion, Result.Unresolved);
        }

        var smallestPatch = newVersions.First();

        // Because the list is ascending, TakeWhile keeps the run that shares the smallest newer
        // version's major and minor, and the highest of that run wins. Example: old 1.2.3 with
        // 1.2.1, 1.2.5, 1.2.9 and 1.3.0 available gives 1.2.5 as the smallest, keeps 1.2.5 and
        // 1.2.9, and returns 1.2.9, never 1.3.0.
        var newVersion = newVersions.TakeWhile(v => v.Major == smallestPatch.Major && v.Minor == smallestPatch.Minor)
            .OrderByDescending(v => v)
            .First()
            .ToString();

        return (newVersion, Result.Updated);
    }

    private async Task<IEnumerable<IPackageInfo>> RetrievePackageCompatibleVersionsAsync(ProjectPackage package, CancellationToken cancellationToken)
    {
        var versionsSearchParams = new VersionsSearchParams
        {
            PackageId = package.Id,
            TargetFramework = NewTargetFramework,
            IsPrereleaseIncluded = IsPrereleaseIncluded,
        };

        var result = await _packageVersionsService.SearchVersionsAsync(versionsSearchParams, cancellationToken);

        return result;
    }
    
    /// <summary>
    /// Only Unresolved changes what the caller does; Same and Updated both simply produce the
    /// returned version.
    /// </summary>
    private enum Result
    {
        Same,
        Updated,
        Unresolved,
    }
}
