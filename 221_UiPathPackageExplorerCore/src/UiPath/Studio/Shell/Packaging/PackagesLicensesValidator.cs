/*
 * Decides whether a set of packages may be used by asking the user to accept licences only where
 * needed. Package details are looked up first in the default local packages folder, and ids
 * missing there are looked up across all feeds. Packages that need no licence acceptance, whose
 * author is UiPath, that were accepted before (read from settings) or that exist in the deployed
 * packages folder are excluded. The user confirms the rest, and on acceptance the confirmed and
 * excluded packages are written back to settings so later calls skip them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.NuGet;
using UiPath.PackageExplorer.Core;
using UiPath.PackageExplorer.Core.Models;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Profile;
using Package = UiPath.NuGet.Package;

namespace UiPath.Studio.Shell.Packaging;

/// <inheritdoc/>
public sealed class PackagesLicensesValidator : IPackagesLicensesValidator
{
    /// <summary>
    /// Compared for exact equality with each package's Author; packages with this author are never
    /// sent for confirmation.
    /// </summary>
    private const string UiPathPackageAuthor = "UiPath";

    /// <summary>
    /// Both single-feed services are built once in the constructor: this one searches the default
    /// packages folder, the next one searches the deployed folder from IPathConstants.
    /// </summary>
    private readonly IPackageSearchService _packageLocalSearchService;
    private readonly IPackageSearchService _deployedPackageSearchService;
    /// <summary>
    /// Invoked once per package in the all-feeds lookup, so each missing package gets its own
    /// service instance.
    /// </summary>
    private readonly Func<IAllDependenciesSearchService> _allDependenciesSearchServiceFactory;
    private readonly INuGetLicensesConfirmationService _licenseConfirmationService;
    private readonly ISettingsService _settingsService;
    private readonly IPerformanceLog _performanceLog;

    /// <summary>
    /// Creates a new instance of <see cref="PackagesLicensesValidator"/>
    /// </summary>
    /// <param name="packageSearchServiceFactory">Creates a <see cref="IPackageSearchService"/> with the given path as package source</param>
    /// <param name="allDependenciesSearchServiceFactory">Creates a new instance of <see cref="IAllDependenciesSearchService"/> used to search packages in all feeds</param>
    /// <param name="licenseConfirmationService">The licence agreement confirmation service</param>
    /// <param name="settingsService">Allows to persist the user's choice for confirmed licences</param>
    /// <param name="performanceLog">Allows to log time performance of traced methods</param>
    /// <param name="pathConstants">Gets the folder used to search deployed packages</param>
    public PackagesLicensesValidator(
        Func<string, ISingleFeedSearchService> packageSearchServiceFactory,
        Func<IAllDependenciesSearchService> allDependenciesSearchServiceFactory,
        INuGetLicensesConfirmationService licenseConfirmationService,
        ISettingsService settingsService,
        IPerformanceLog performanceLog,
        IPathConstants pathConstants)
    {
        _packageLocalSearchService = packageSearchServiceFactory(InstallPackageCommand.DefaultPackagesFolder);
        _deployedPackageSearchService = packageSearchServiceFactory(pathConstants.LocalPackagesFolder);
        _allDependenciesSearchServiceFactory = allDependenciesSearchServiceFactory;
        _licenseConfirmationService = licenseConfirmationService;
        _settingsService = settingsService;
        _performanceLog = performanceLog;
    }

    /// <inheritdoc />
    public async Task<bool> ValidatePackagesLicensesAsync(IEnumerable<Package> packages, TargetFramework? targetFramework, CancellationToken ct)
    {
        using var _ = _performanceLog.TrackInterval(methodName: nameof(ValidatePackagesLicensesAsync));
        var result = await GetPackagesToBeLicenseValidatedAsync(packages, targetFramework, ct);

        // When nothing is left to confirm, the method returns true without prompting or writing
        // settings.
        var proceed = result.Items.ToList().Count == 0;
        if (!proceed)
        {
            // The `is true` pattern also treats a null result from the confirmation service as a
            // refusal.
            proceed = await _licenseConfirmationService.ConfirmAsync(result.Items) is true;
            if (proceed)
            {
                // FoundPackages already contains the previously accepted packages, so the new
                // settings object keeps the earlier entries as well as the newly confirmed ones.
                var packagesToSave = result.Items.Select(p => p.ToPackage()).Union(result.FoundPackages);
                SavePackagesWithAcceptedLicenseAgreement(packagesToSave);
            }
        }

        return proceed;
    }

    private async Task<(IEnumerable<IPackageInfo> Items, IEnumerable<Package> FoundPackages)> GetPackagesToBeLicenseValidatedAsync(IEnumerable<Package> newPackages, TargetFramework? targetFramework,  CancellationToken ct)
    {
        var localDetails = await GetPackagesDetailsFromLocalAsync(newPackages, targetFramework, ct);
        var resolvedDetails = localDetails;

        if (newPackages is not null)
        {
            // On cancellation, both sequences come back empty, so the caller sees no items and
            // proceeds without prompting.
            if (ct.IsCancellationRequested)
            {
                return (Enumerable.Empty<IPackageInfo>(), Enumerable.Empty<Package>());
            }

            // Lookups are matched by id only, so with 3 requested and 2 resolved locally, only the
            // id without a local match is searched in all feeds.
            if (resolvedDetails.Count() < newPackages.Count())
            {
                // This is a deferred query, but both enumerations below run before AddRange
                // changes resolvedDetails, so they see the same set.
                var searchPackages = newPackages.Where(o => !resolvedDetails.Any(p => p.HasSameId(o.Id)));

                foreach (var pack in searchPackages)
                {
                    Trace.TraceWarning("Could not find package with id " + pack.Id  + " locally. Try in all feeds.");
                }

                var packagesFromAllFeeds = await GetPackagesDetailsFromAllFeedsAsync(searchPackages, targetFramework, ct);
                resolvedDetails.AddRange(packagesFromAllFeeds);
            }
        }

        // Each resolved package is looked up by id and version in the deployed folder, and any hit
        // is added to the exclusions.
        var packageFromDeployedSource = await SearchPackagesInDeployedSource(resolvedDetails, targetFramework, ct);

        var packagesToExclude = GetPackagesWithAcceptedLicenseAgreement().Union(packageFromDeployedSource).Distinct();

        var filteredPackages = GetFilteredPackagesToBeValidated(resolvedDetails, packagesToExclude);
        return (filteredPackages.Items, filteredPackages.FoundPackages);
    }

    private static (IEnumerable<IPackageInfo> Items, IEnumerable<Package> FoundPackages) GetFilteredPackagesToBeValidated(List<IPackageInfo> resolvedPackages, IEnumerable<Package> excludePackages)
    {
        // This is a deferred filter; a package counts as found if any one of the three conditions
        // holds.
        var foundPackages = resolvedPackages.Where(o =>
            !o.RequireLicenseAcceptance ||
            (o.Author == UiPathPackageAuthor) ||
            excludePackages.Any(p => o.HasSameIdentity(p)));

        // Whatever is not excluded is what the user is asked to confirm.
        var itemsToBeValidated = resolvedPackages.Except(foundPackages);
        // The exclusions are returned together with the packages that passed the filter, converted
        // to Package, so the caller can persist all of them.
        var allFoundPackages = excludePackages.Union(foundPackages.Select(pi => pi.ToPackage())).Distinct();

        return (itemsToBeValidated, allFoundPackages);
    }

    private async Task<List<Package>> SearchPackagesInDeployedSource(List<IPackageInfo> packages, TargetFramework? targetFramework, CancellationToken ct)
    {
        var foundList = new List<Package>();
        // One lookup per resolved package is handed to TaskEx.Interleaved, and each yielded task
        // is awaited in turn.
        await foreach (var packageTask in TaskEx.Interleaved(packages.Select(package => _deployedPackageSearchService.GetPackageDetailsAsync(package.Id, targetFramework, package.Version, ct)), ct))
        {
            var package = await packageTask;
            if (package is not null)
            {
                foundList.Add(package.ToPackage());
            }

            // Unlike the local lookup, cancellation here keeps the partial results gathered so
            // far.
            if (ct.IsCancellationRequested)
            {
                return foundList;
            }
        }

        return foundList;
    }

    private async Task<List<IPackageInfo>> GetPackagesDetailsFromLocalAsync(IEnumerable<Package> packages, TargetFramework? targetFramework, CancellationToken ct)
    {
        var resolvedDetails = new List<IPackageInfo>();
        if (packages is not null)
        {
            // Versions are passed as strings; a null packages argument skips the search and yields
            // an empty list.
            await foreach (var packageDetailsTask in TaskEx.Interleaved(packages.Select(item => _packageLocalSearchService.GetPackageDetailsAsync(item.Id, targetFramework, item.Version.ToString(), ct)), ct))
            {
                // Cancellation discards any details already collected and returns an empty list.
                if (ct.IsCancellationRequested)
                {
                    return new List<IPackageInfo>();
                }

                var packageDetails = await packageDetailsTask;
                if (packageDetails is not null)
                {
                    resolvedDetails.Add(packageDetails);
                }
            }
        }

        return resolvedDetails;
    }

    private async Task<List<IPackageInfo>> GetPackagesDetailsFromAllFeedsAsync(IEnumerable<Package> packages, TargetFramework? targetFramework, CancellationToken ct)
    {
        var resolvedDetails = new List<IPackageInfo>();
        // Packages are resolved one after another rather than concurrently, and cancellation is
        // checked before each lookup.
        foreach (var package in packages)
        {
            if (ct.IsCancellationRequested)
            {
                return new List<IPackageInfo>();
            }

            var packageDetails = await _allDependenciesSearchServiceFactory()
                .GetPackageDetailsAsync(package.Id, targetFramework, package.Version.ToString(), ct);

            if (packageDetails is null)
            {
                // A package missing from every feed is only traced, so it is left out of both
                // confirmation and exclusion.
                Trace.TraceError("Could not find package with id " + package.Id + ".");
            }
            else
            {
                resolvedDetails.Add(packageDetails);
            }
        }

        return resolvedDetails;
    }

    private IEnumerable<Package> GetPackagesWithAcceptedLicenseAgreement()
    {
        var acceptedLicenseAgreement = _settingsService.GetSettingObject<AcceptedLicenseAgreement>();
        // If no setting has been stored yet, the result is an empty sequence, so nothing is
        // excluded on the basis of earlier acceptance.
        return acceptedLicenseAgreement?.Packages.Map() ?? Enumerable.Empty<Package>();
    }

    private void SavePackagesWithAcceptedLicenseAgreement(IEnumerable<Package> acceptedLicenses)
    {
        // A new settings object is built from only the given packages and stored in place of the
        // existing one.
        var acceptedLicenseAgreement = new AcceptedLicenseAgreement
        {
            Packages = PackageMapper.Map(acceptedLicenses).ToArray(),
        };

        _settingsService.SetSettingObject(acceptedLicenseAgreement);
    }
}
