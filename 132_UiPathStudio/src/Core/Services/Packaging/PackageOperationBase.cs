/*
 * Restores a project's requested NuGet packages through the injected installer and records the
 * outcome in one shared PackageOperationContext. Requested versions are stripped of range brackets
 * and pinned before the install command is built. If the installer returns null, the previous
 * result is read back from a JSON cache file, and a fresh install into the temp folder is tried if
 * that read fails. Licenses of newly installed packages are then checked: a refusal reverts the
 * install, while acceptance rewrites the cache and publishes the resolved dependencies.
 * AttemptInstallLoop runs restore and conflict handling on the shared context, repeating while its
 * Retry flag stays set and cancellation has not been requested.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NuGet.Configuration;
using UiPath.NuGet;
using static UiPath.NuGet.UiPathUtils;
using UiPath.PackageExplorer.Core;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Shared.Utilities;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.CommonServices.Packaging;
using UiPath.Studio.Core.CommonServices.Packaging.Interfaces;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Shared.Utilities.Packaging;
using Trace = System.Diagnostics.Trace;

namespace UiPath.Studio.Core.Services.Packaging
{
    /// <summary>
    /// Base service class for "Install" / "Install or Update" / "Update" / "Uninstall" / "Custom Install" NuGet package operations.
    /// </summary>
    public abstract class PackageOperationBase
    {
        /// <summary>
        /// Written by CacheRestoredPackages after a license-approved restore and read by
        /// GetCachedRestoredPackages when the installer returns null; both combine it with the
        /// behavior's CacheDirectory.
        /// </summary>
        public const string RestoredPackagesCacheFileName = "PackageCache.json";
        /// <summary>
        /// Package ids and unparseable version strings are compared ignoring case, so "Foo" and
        /// "foo" count as the same package.
        /// </summary>
        protected static StringComparison Comparison = StringComparison.InvariantCultureIgnoreCase;
        protected static StringComparer Comparer = StringComparer.InvariantCultureIgnoreCase;
        protected readonly IPackageOperationBehavior _behavior;
        private readonly IPackageInstaller _packageManager;
        protected readonly IOutputLoggerService _outputLoggerService;
        protected readonly IFeedService _feedService;
        private readonly IFileSystem _fileSystem;
        private readonly IPackageDependenciesService _packageDependenciesService;
        private readonly IPackagesLicensesValidator _packageLicensesValidator;
        protected readonly IDispatcherService _dispatcherService;
        protected readonly IMessageBoxService _messageBoxService;
        private readonly PackageConflictsUiService _conflictsUiService;
        private readonly ITelemetryProvider _telemetryProvider;
        /// <summary>
        /// Created once per instance and shared by every attempt: RestoreInternal overwrites its
        /// result properties, and the conflict handler and AttemptInstallLoop read its flags.
        /// </summary>
        protected readonly PackageOperationContext _context = new PackageOperationContext();
        protected IBusyService BusyService { get; private set; }
        protected IDispatcherService DispatcherService => _dispatcherService;

        protected PackageOperationBase(IPackageOperationBehavior behavior,
            IPackageInstaller packageManager,
            IOutputLoggerService outputLoggerService,
            IFeedService feedService,
            IFileSystem fileSystem,
            IBusyService busyService,
            IDispatcherService dispatcherService,
            IMessageBoxService messageBoxService,
            IPackagesLicensesValidator packageLicenseValidator,
            IPackageDependenciesService packageDependenciesService,
            ITelemetryProvider telemetryProvider)
        {
            this._behavior = behavior;
            this._packageManager = packageManager;
            this._outputLoggerService = outputLoggerService;
            this._feedService = feedService;
            this._fileSystem = fileSystem; 
            this.BusyService = busyService;
            this._dispatcherService = dispatcherService;
            this._messageBoxService = messageBoxService;
            this._packageLicensesValidator = packageLicenseValidator;
            this._packageDependenciesService = packageDependenciesService;
            this._telemetryProvider = telemetryProvider;
            // The conflicts UI service is built here from the same behavior and message box
            // service rather than injected.
            this._conflictsUiService = new PackageConflictsUiService(behavior, messageBoxService);
        }

        protected Task Restore(PackageOperationContext packageOperation, CancellationToken cancellationToken)
        {
            // Task.Run moves the whole restore, including its awaits, onto the thread pool instead
            // of the caller's thread.
            return Task.Run(async () => await RestoreInternal(packageOperation, cancellationToken));

        }

        private async Task RestoreInternal(PackageOperationContext packageOperation, CancellationToken cancellationToken)
        {
            // The scope spans the entire restore, including the cache fallback and the second
            // install attempt.
            using (var scope = this._telemetryProvider.CreateTelemetryOperationScope<RestoreNugetPackagesOperation>(nameof(RestoreInternal)))
            {
                scope.TelemetryOperation.SetProjectPackages(packageOperation.RequestedPackages);

                // Logs, for example, "Installing packages: A, B", or "Installing packages: None"
                // for an empty request; a null RequestedPackages throws here.
                var msg = packageOperation.RequestedPackages.Any() ? string.Join(", ", packageOperation.RequestedPackages.Select(pp => pp.Id)) : "None";
                Trace.TraceInformation("Installing packages: " + msg);
                var packagesToInstall = GetInstallPackages(packageOperation.RequestedPackages);
                var pic = GetInstallPackageCommand(packagesToInstall, cancellationToken);
                var installResult = await _packageManager.InstallWithRootPackageAssemblies(pic);

                var cacheFile = _fileSystem.Path.Combine(_behavior.CacheDirectory, RestoredPackagesCacheFileName);
                // A null result means the installer produced nothing. The last cached restore is
                // used instead, and any missing dependency or package lists are filled from the
                // same command's lock file.
                if (installResult == null)
                {
                    try
                    {
                        installResult = await GetCachedRestoredPackages(cacheFile);
                        if (installResult.ResolvedDependencies == null)
                        {
                            var lockFileResult = pic.GetLockFile();
                            installResult.ResolvedDependencies = lockFileResult.GetResolvedDependencies();
                        }
                        if (installResult.AllPackages == null)
                        {
                            var lockFileResult = pic.GetLockFile();
                            installResult.AllPackages = lockFileResult.GetAllInstalledPackages();
                        }
                    }
                    catch (Exception e)
                    {
                        e.Trace();
                        // The cache was corrupted so we need to re-install in a folder other than the %localappdata%\UiPath folder. 
                        installResult = await _packageManager.InstallWithRootPackageAssemblies(GetInstallPackageCommand(packagesToInstall, cancellationToken, Path.GetTempPath()));
                    }
                }

                if (installResult != null)
                {
                    // Only NewPackages are checked, yet the two context lists below are filled
                    // whether or not the check passes.
                    var licensesValidated = await ValidatePackagesLicensesAsync(installResult.NewPackages, cancellationToken);
                    packageOperation.RestoredRequestedPackages = GetRestoredPackages(installResult, packageOperation.RequestedPackages);

                    packageOperation.AllRestoredPackages = GetAllPackages(installResult);
                    
                    // Only an approved result is cached and published. On refusal, both flags are
                    // cleared so that AttemptInstall stops and the loop ends; the early return
                    // leaves Conflicts unchanged.
                    if (licensesValidated)
                    {
                        await CacheRestoredPackages(installResult, cacheFile);

                        _packageDependenciesService.PublishRestoredLibraries(installResult.ResolvedDependencies);
                    }
                    else
                    {
                        this._packageManager.RevertInstall();
                        packageOperation.ContinueInstallation = false;
                        packageOperation.Retry = false;
                        return;
                    }

                }
                // The projection is deferred. Each causing package is matched case-insensitively
                // against the restored requested packages so it keeps their data; otherwise it
                // becomes an id-only package. A null result or conflict list yields an empty
                // sequence.
                packageOperation.Conflicts = installResult?.Conflicts?.Select(c => new PackageConflict
                {
                    CausingPackage = packageOperation.RestoredRequestedPackages.FirstOrDefault(p => string.Equals(p.Id, c.CausingPackage.Id, Comparison))

                                                   ?? new ProjectPackage(c.CausingPackage.Id),
                    AffectedPackages = c.AffectedPackages.Select(ap => new ProjectPackage(ap.Id, ap.Version)),
                    IsCycle = c.IsCycle,
                    IsConflict = c.IsConflict,
                    IsDowngrade = c.IsDowngrade,
                }) ?? Enumerable.Empty<PackageConflict>();
            }
        }

        private IEnumerable<ProjectPackage> GetAllPackages(InstallResult result)
        {
            // Maps the installer's AllPackages list with each package's path; a null result or
            // list yields an empty list.
            return result?.AllPackages?.Select(pa => new ProjectPackage(pa.Package.Id, pa.Package.Version, pa.Assemblies)
            {
                FullPath = pa.Path,
            })?.ToList() ?? new List<ProjectPackage>();
        }

        private IEnumerable<ProjectPackage> GetRestoredPackages(InstallResult result, IEnumerable<ProjectPackage> requestPackages)
        {
            // ToDictionary throws on duplicate ids and, unlike elsewhere in this class, matches
            // ids case-sensitively.
            var requestedDictionary = requestPackages.ToDictionary(x => x.Id);
            return result?.Packages?.Select(pa =>
                {
                    // Packages the request did not name default to StrictIsolation; requested ones
                    // keep their own runtime behavior.
                    var runtimeBehavior = RuntimeBehavior.StrictIsolation;
                    if (requestedDictionary.TryGetValue(pa.Package.Id, out var originalPackageReference))
                    {
                        runtimeBehavior = originalPackageReference.RuntimeBehavior;
                    }
                    // Every returned package is marked valid, and its version is unbracketed, so
                    // "[1.2.3]" is stored as "1.2.3".
                    return new ProjectPackage(pa.Package.Id, GetTrimmedVersion(pa.Package.Version), pa.Assemblies, runtimeBehavior)
                    {
                        FullPath = pa.Path,
                        IsValid = true
                    };
                })?.ToList() ?? new List<ProjectPackage>();
        }

        protected virtual Task<bool> ValidatePackagesLicensesAsync(IEnumerable<Package> packages, CancellationToken ct)
        {
            // The second argument is always null here; subclasses may override the whole check.
            return _packageLicensesValidator.ValidatePackagesLicensesAsync(packages, null, ct);
        }

        protected virtual string GetSpecificInstallVersion(string packageId, string originalVersion)
        {
            // Overriden in update package operation with Toolkit exclusive version.
            return $"[{originalVersion}]";
        }

        protected virtual IEnumerable<ProjectPackage> GetResult(IEnumerable<ProjectPackage> requestedPackages, IEnumerable<ProjectPackage> installedPackages)
        {
            // requestedPackages do not have their assemblies listed so nuget fills in the gaps
            var result = new List<ProjectPackage>();

            requestedPackages.ForEach(req =>
            {
                // Takes the first installed package whose id matches case-insensitively; a missing
                // one leaves ins null.
                var ins = installedPackages.FirstOrDefault(installed => string.Equals(installed.Id, req.Id, Comparison));

                // Valid only if an install was found, its version equals the requested one and it
                // lists at least one assembly. A null assembly list counts as none.
                var isValid = ins != null && VersionEquals(ins.Version, req.Version) && ins.Assemblies?.Any() == true;
                var validatedPackage = new ProjectPackage(req, ins?.Assemblies)
                {
                    IsValid = isValid,
                    Version = isValid ? ins.Version : req.Version,
                    FullPath = ins?.FullPath ?? req.FullPath
                };

                result.Add(validatedPackage);
            });

            return result;
        }

        protected static bool VersionEquals(string vers1, string vers2)
        {
            // Missing parts of a parsed Version are -1. VersionPartsMatch therefore accepts -1
            // against 0: for "1.0" vs "1.0.0", Build is -1 and 0, and -1+0 = -1, so they match.
            // "1.0.1" vs "1.0" gives 1+(-1) = 0, so they do not.
            if (Version.TryParse(vers1, out Version v1) && Version.TryParse(vers2, out Version v2))
            {
                return VersionPartsMatch(v1.Major, v2.Major)
                        && VersionPartsMatch(v1.Minor, v2.Minor)
                        && VersionPartsMatch(v1.Build, v2.Build)
                        && VersionPartsMatch(v1.Revision, v2.Revision);
            }

            // Used when either side fails Version.TryParse, for example with a prerelease suffix
            // such as "1.0.0-beta".
            return string.Equals(vers1, vers2, Comparison);
            bool VersionPartsMatch(int p1, int p2) => p1 == p2 || p1 + p2 == -1;
        }

        private IEnumerable<Package> GetInstallPackages(IEnumerable<ProjectPackage> packagesToInstall)
        {
            // The list is materialized, so every version is trimmed and pinned exactly once, in
            // request order.
            return packagesToInstall
                .Select(
                    pp =>
                        new Package(pp.Id, GetStudioInstallVersion(pp.Id, pp.Version)))
                .ToList();
        }

        private string GetStudioInstallVersion(string packageId, string originalVersion)
        {
            // We trim any characters which might indicate a finite version range in case we receive any.
            // For example, if version is expressed as a range "[1.0.1,2.0.7]" or with a minimum as "(1.0.1,)" or even with a maximum as "[,2.0.0]".
            // If these also need to be supported, UiPath.NuGet package needs to be updated.
            originalVersion = GetTrimmedVersion(originalVersion);

            return GetSpecificInstallVersion(packageId, originalVersion);
        }

        private static string GetTrimmedVersion(string originalVersion)
        {
            // Only leading and trailing bracket characters are removed; characters inside the
            // string, such as commas, stay.
            return originalVersion.Trim(new[] { '(', '[', ']', ')' });
        }

        private InstallPackageCommand GetInstallPackageCommand(IEnumerable<Package> packagesToInstall, CancellationToken cancellationToken, string alternateInstallDir = null)
        {
            // Each feed is converted with its credential. NuGet log lines are forwarded to the
            // output logger with a local timestamp and mapped level, and the install folder is the
            // alternate one when given, else the behavior's CacheDirectory.
            var packageSources = EnumerateFeeds().Select(f => FeedHelper.GetPackageSource(f.Source, f.Credential));
            var pic = new ConfigurationInstallPackageCommand(
                _behavior.InstallCommandName,
                alternateInstallDir ?? _behavior.CacheDirectory,
                packageSources,
                packagesToInstall)
            {
                CancellationToken = cancellationToken,
                Logger = new UiPath.NuGet.TextLogger((lvl, message) => _outputLoggerService.Log(new LogEventArgs(DateTime.Now, message, lvl.Map())))
            };
            return pic;
        }

        protected IEnumerable<IFeed> EnumerateFeeds()
        {
            // The behavior's feed delegate wins when it is set and returns non-null; otherwise all
            // enabled feeds from the feed service are used.
            return _behavior.GetFeeds?.Invoke() ?? _feedService.GetAllEnabled();
        }

        private IEnumerable<ProjectPackage> PerformMerge(IEnumerable<ProjectPackage> requestedPackages,
            IEnumerable<ProjectPackage> installResult)
        {
            Sanitize(requestedPackages, installResult);
            return GetResult(requestedPackages, installResult);
        }

        private IEnumerable<ProjectPackage> Sanitize(IEnumerable<ProjectPackage> requestedPackages, IEnumerable<ProjectPackage> installResult)
        {
            // Works on a copy, so removals never touch the caller's sequence.
            var packages = installResult.ToList();
            // extra packages returned by package manager such as jQuery
            packages.RemoveAll(pp =>
            {
                var isUnexpectedResult =
                    !requestedPackages.Any(
                        req => string.Equals(req.Id, pp.Id, Comparison));

                if (isUnexpectedResult)
                    Trace.TraceError("Package Manager returned this extra package " + pp.Id);

                return isUnexpectedResult;
            });

            // A survivor is valid only when it lists at least one assembly; null assemblies count
            // as invalid.
            packages.ForEach(pp => pp.IsValid = pp.Assemblies?.Any() ?? false);
            return packages;
        }

        private async Task<InstallResult> GetCachedRestoredPackages(string cacheFile)
        {
            // Any failure here, whether a missing file, unreadable JSON or a failed conversion,
            // propagates to RestoreInternal's catch.
            using (var reader = new StreamReader(cacheFile))
            {
                var cache = JsonConvert.DeserializeObject<InstallResultCache>(await reader.ReadToEndAsync());

                return cache.ToInstallResult();
            }
        }

        private async Task CacheRestoredPackages(InstallResult installResult, string cacheFile)
        {
            try
            {
                var tempFile = cacheFile + ".tmp";
                // The old cache is removed first because File.Move fails when the destination
                // exists. Writing to ".tmp" and then moving means a failed write leaves no cache
                // file at all rather than a partial one.
                _fileSystem.File.Delete(cacheFile);
                if (_fileSystem.File.Exists(tempFile)) { _fileSystem.File.Delete(tempFile); }
                using (var writer = new StreamWriter(tempFile, append: false))
                {
                    var objContent = JsonConvert.SerializeObject(
                        InstallResultCache.FromInstallResult(installResult), Formatting.Indented);
                    await writer.WriteAsync(objContent);
                }
                _fileSystem.File.Move(tempFile, cacheFile);
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        protected async Task AttemptInstall(CancellationToken cancellationToken)
        {
            await Restore(_context, cancellationToken);

            // False after a license refusal, which has already cleared Retry, so the loop ends
            // too.
            if (!_context.ContinueInstallation)
                return;

            // On false, Retry is left as the conflict handling leaves it, so its value decides
            // whether AttemptInstallLoop repeats. On true, Retry is cleared below and the loop
            // ends.
            if (!_conflictsUiService.HandleConflicts(_context))
            { // we abort due to user directive OR programmatic choice
                return;
            }
            _context.Retry = false;
        }

        protected async Task AttemptInstallLoop(CancellationToken cancellationToken)
        {
            // Runs at least once. It repeats only while Retry is still set after an attempt and
            // cancellation has not been requested.
            do
            {
                await AttemptInstall(cancellationToken);
            } while (_context.Retry && !cancellationToken.IsCancellationRequested);
        }
    }

    /// <summary>
    /// Carries one operation's state: RequestedPackages is input and must be set before restoring,
    /// while the other properties are written during restore and conflict handling.
    /// </summary>
    public class PackageOperationContext
    {
        /// <summary>
        /// Must be non-null with unique ids, since RestoreInternal enumerates it and
        /// GetRestoredPackages builds a dictionary from it.
        /// </summary>
        public IEnumerable<ProjectPackage> RequestedPackages { get; set; }
        public IEnumerable<ProjectPackage> RestoredRequestedPackages { get; set; }
        public IEnumerable<ProjectPackage> AllRestoredPackages { get; set; }

        public IEnumerable<PackageConflict> Conflicts { get; set; }

        /// <summary>The requested packages that the user (or a conflict that allows no choice) refused.</summary>
        public IEnumerable<ProjectPackage> RefusedPackages { get; set; } = Enumerable.Empty<ProjectPackage>();

        /// <summary>
        /// Read by AttemptInstallLoop after each attempt; cleared by a license refusal and by
        /// successful conflict handling.
        /// </summary>
        public bool Retry { get; set; }

        /// <summary>
        /// When error, no need to continue additional installations (conflicts, etc..)
        /// </summary>
        public bool ContinueInstallation { get; set; } = true;
    }
}
