/*
 * Picks a package version and adds it to the references of the currently open project.
 * AddPackageReferenceInCurrentProject asks GetCandidatePackage for the highest version that meets
 * three checks: it is at least the requested version, it is not above the running Studio version,
 * and it is either stable or labelled preview. It then submits the project's existing references,
 * with that package swapped in, to a newly created update service. Failures are reported only
 * through the two callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NuGet.Versioning;
using UiPath.Activities.Contracts;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.Services.Packaging;
using UiPath.Studio.Plugin.Workflow.Testing.DataVariation.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.Services;

internal sealed class DataVariationPackageInstallerService : IDataVariationPackageInstallerService
{
    private readonly IProjectService _projectService;
    /// <summary>
    /// Invoked once per install, so each operation runs on a new update service instance.
    /// </summary>
    private readonly Func<IPackageOperationUpdateService> _packageOperationUpdateServiceFactory;
    private readonly ISearchServiceIndex _searchServiceIndex;

    public DataVariationPackageInstallerService(
        IProjectService projectService,
        Func<IPackageOperationUpdateService> packageOperationUpdateServiceFactory,
        ISearchServiceIndex searchServiceIndex)
    {
        _projectService = projectService;
        _packageOperationUpdateServiceFactory = packageOperationUpdateServiceFactory;
        _searchServiceIndex = searchServiceIndex;
    }

    /// <summary>
    /// Does nothing when no project is open. If no candidate is found, onPackageNotFound is called
    /// and nothing is added.
    /// </summary>
    public async Task AddPackageReferenceInCurrentProject(
        Package packageReference,
        Func<bool> onPackageNotFound,
        Func<IEnumerable<ProjectPackage>, bool> onPackageFailedToInstall,
        bool includePreRelease = false)
    {
        var project = _projectService.CurrentProject;
        if (project is null)
        {
            return;
        }

        // Null here means no version passed the minimum, Studio cap and release-label checks.
        var package = await GetCandidatePackage(packageReference, includePreRelease);
        if (package is null)
        {
            onPackageNotFound();
            return;
        }

        // Drops any existing reference with the same Id and appends the chosen one, so the
        // submitted list holds a single entry for this package.
        var packagesToAdd = project.ReferencedPackages
            .Where(x => x.Id != package.Id)
            .Concat(new[] {package});

        var (result, packages) = await _packageOperationUpdateServiceFactory().TryExecute(packagesToAdd, null);
        // The callback runs only when the result is false; a null result triggers neither
        // callback.
        if (result is {} isSuccessful && !isSuccessful)
        {
            onPackageFailedToInstall(packages);
        }
    }

    private async Task<ProjectPackage> GetCandidatePackage(Package packageReference, bool includePrelease)
    {
        var searchService = _searchServiceIndex.GetAllDependenciesSearchService();

        var studioVersion = GetStudioSemanticVersion();
        // The cap never goes below 22.4.0. On Studio 21.10.3 it becomes 22.4.0, so a 22.4.0
        // package is still accepted while 22.10.0 is not.
        if (studioVersion <= new SemanticVersion(22, 4, 0))
        {
            studioVersion = new SemanticVersion(22, 4, 0);
        }

        var asyncEnumerable = searchService.GetPackageVersionsAsync(
            packageReference.Id,
            _projectService.CurrentProject.TargetFramework,
            includePrelease);
        var allPackages = new List<IPackageInfo>();
        await foreach (var packages in asyncEnumerable)
        {
            if (packages.Any())
            {
                allPackages.AddRange(packages);
            }
        }

        // Keeps parseable versions at or above the requested one, highest first; if the requested
        // version itself cannot be parsed, nothing survives and the method returns null. With
        // minimum 1.2.0 and available versions 1.0.0, 1.3.0 and 2.0.0-beta, the order is
        // 2.0.0-beta, then 1.3.0.
        var packagesByVersion = allPackages.GroupBy(x => x.Version)
            .Where(x => SemanticVersion.TryParse(x.Key, out var sversion) && SemanticVersion.TryParse(packageReference.Version, out var minimumVersion) && sversion >= minimumVersion)
            .OrderByDescending(v => SemanticVersion.Parse(v.First().Version))
            .ToList();

        foreach (var packageGroup in packagesByVersion)
        {
            if (!SemanticVersion.TryParse(packageGroup.Key, out var semanticVersion))
            {
                continue;
            }

            if (semanticVersion > studioVersion)
            {
                continue;
            }

            // In that example 2.0.0-beta is skipped here, and 1.3.0 is returned if it is within
            // the Studio cap.
            if (!IsStableOrPreview(semanticVersion))
            {
                continue;
            }

            // Returns the first group that passes every check, which is the highest such version,
            // taking Id and Version from its first entry.
            return new ProjectPackage
            {
                Id = packageGroup.First().Id,
                IsValid = packageGroup.First().Id != null,
                Version = packageGroup.First().Version,
                RuntimeBehavior = RuntimeBehavior.NotSet
            };
        }

        return null;
    }

    /// <summary>
    /// The release label must be empty or exactly preview, so labels such as beta or preview.1 are
    /// rejected.
    /// </summary>
    private static bool IsStableOrPreview(SemanticVersion candidateVersion)
        => string.IsNullOrEmpty(candidateVersion.Release) || candidateVersion.Release == "preview";

    private static SemanticVersion GetStudioSemanticVersion()
    {
        var studioVersion = WorkflowProjectDefaults.GetStudioVersion();
        return new SemanticVersion(studioVersion.Major, studioVersion.Minor, studioVersion.Build);
    }
}
