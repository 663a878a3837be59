/*
 * Chooses the platform package version each target framework uses and refreshes a disk cache of
 * newer versions from the configured feeds. GetPackageInfo prefers a cached entry only when all
 * its files exist and its version is newer than the bundled one. An update first runs Search for
 * each package in PackagesToCache. Then, for each framework, it restores the newest result that
 * installs with files and passes the signature check, and hands the winners to the persistence
 * service. Net6 is redirected to Net5 throughout, so both share one package list and one cache
 * record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Versioning;
using UiPath.NuGet;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.PackageExplorer;
using UiPath.Studio.Platform.Contracts.Updater.Interfaces;
using UiPath.Studio.Platform.Contracts.Updater.Models;
using UiPath.Studio.Platform.Updater.Models;
using UiPath.Studio.Platform.Updater.Services.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Platform.Updater.Services
{
    public sealed class PackageCacheService : IPackageCacheService, IPackageInfoService
    {
        internal const string SignatureFileName = ".signature.p7s";
        /// <summary>
        /// Each pair names a package and the framework whose cache holds it; UiPath.Platform is
        /// listed for both frameworks, so each framework caches its own copy.
        /// </summary>
        public static readonly (TargetFramework targetFramework, string packageId)[] PackagesToCache = new[]
        {
            // For core the .net5.0 version needs to be used for all package updates
            (TargetFramework.Net5, "UiPath.CodedWorkflows"), 
            (TargetFramework.Net5, "System.Activities.ViewModels"), 
            (TargetFramework.Net5, "UiPath.Platform"), 
            (TargetFramework.Net5, "UiPath.ConnectionClient"), 
            (TargetFramework.NetFramework, "UiPath.Platform"), 
        };

        private readonly IBundledPackageService _bundledPackageService;
        private readonly IFeedHelper _feedHelper;
        private readonly IFileCertificatePublicKeyProvider _publicKeyProvider;
        private readonly IPackageManager _packageManager;
        private readonly IFileSystem _fileSystem;
        private readonly IPackageCachePersistenceService _persistenceService;
        private readonly IPlatformPackageSearchService _searchService;

        /// <summary>
        /// Both factories are invoked once, here. A null search service makes SaveCheckTime and
        /// UpdateCacheFromAvailableFeeds return at once, and a null feed helper makes every restore
        /// return null.
        /// </summary>
        public PackageCacheService(Func<IPlatformPackageSearchService> searchService, IPackageCachePersistenceService persistenceService,
            IPackageManager packageManager, IFileSystem fileSystem, IBundledPackageService bundledPackageService, Func<IFeedHelper> feedHelper, IFileCertificatePublicKeyProvider publicKeyProvider)
        {
            _searchService = searchService();
            _persistenceService = persistenceService;
            _packageManager = packageManager;
            _fileSystem = fileSystem;
            _bundledPackageService = bundledPackageService;
            _feedHelper = feedHelper();
            _publicKeyProvider = publicKeyProvider;
            CheckSignatures = true;
        }

        /// <summary>
        /// True from the constructor; when cleared, restored packages are accepted without reading
        /// their signature file.
        /// </summary>
        internal bool CheckSignatures { get; set; }

        public IReadOnlyCollection<PlatformPackageInfo> GetPackagesInfo(TargetFramework targetFramework)
        {
            return GetPackagesInfoInternal(this, targetFramework);
        }

        /// <summary>
        /// Static and given its lookup source as a parameter, so this filtering can run against any
        /// IPackageInfoService; GetPackagesInfo passes this. For example, Net6 becomes Net5, so
        /// only the four Net5 entries are looked up, and any that return null are left out.
        /// </summary>
        internal static IReadOnlyCollection<PlatformPackageInfo> GetPackagesInfoInternal(IPackageInfoService source, TargetFramework targetFramework)
        {
            targetFramework = RedirectTargetFramework(targetFramework);
            var results = new List<PlatformPackageInfo>();
            
            foreach (var packageToUpdate in PackagesToCache)
            {
                if(packageToUpdate.targetFramework != targetFramework)
                    continue;

                var info = source.GetPackageInfo(packageToUpdate.packageId, targetFramework);
                if (info is not null)
                {
                    Trace.TraceInformation($"Platform package: using {info.PackageId} {info.Version}, {info.Files?.FirstOrDefault()}");
                    results.Add(info);
                }
            }

            return results;
        }

        public PlatformPackageInfo GetPackageInfo(string packageId, TargetFramework targetFramework)
        {
            targetFramework = RedirectTargetFramework(targetFramework);
            var bundleInfo = _bundledPackageService.GetPackageInfo(packageId, targetFramework);

            // Entries may be null; the null-safe TryGetValue compared with true treats that like a
            // missing package and falls through to the bundled info.
            if (_persistenceService.GetCurrentRecord(targetFramework).Entries?.TryGetValue(packageId, out var cachedEntry) == true)
            {
                if (VerifyCachedEntry(cachedEntry))
                {
                    var cachedInfo = cachedEntry?.ToPackageInfo();
                    // The cache wins only when strictly newer. If bundled and cached are both
                    // 23.10.1, the bundled copy is kept; a cached 23.10.2 replaces it.
                    if (cachedInfo?.Version > bundleInfo?.Version)
                    {
                        return cachedInfo;
                    }
                }
                else
                {
                    // One missing file discards the whole record for this framework, not just this
                    // package, and this call returns the bundled info.
                    _persistenceService.Reset(targetFramework);
                }
            }

            return bundleInfo;
        }

        private bool VerifyCachedEntry(PackageCacheEntry cachedEntry)
        {
            // A null entry counts as valid; the caller then gets a null cachedInfo and returns the
            // bundled info.
            if (cachedEntry is null)
            {
                return true;
            }

            var cacheInvalid = false;
            // Stops at the first missing file; an entry with no file list passes.
            foreach (var filePath in cachedEntry.Files ?? Enumerable.Empty<string>())
            {
                if (!_fileSystem.File.Exists(filePath))
                {
                    cacheInvalid = true;
                    Trace.TraceError("Missing platform file " + filePath);
                    break;
                }
            }

            return !cacheInvalid;
        }

        public void SaveCheckTime()
        {
            if (_searchService is null)
            {
                return;
            }

            _persistenceService.SaveCheckTime();
        }

        public async Task UpdateCacheFromAvailableFeeds(CancellationToken ct, TargetFramework? targetFramework = null)
        {
            if (_searchService is null)
            {
                return;
            }

            // Redirected only when given; null means every framework in PackagesToCache.
            if (targetFramework != null)
                targetFramework = RedirectTargetFramework(targetFramework.Value);
            var searchResults = new Dictionary<string, IReadOnlyCollection<PackageSearchResult>>();
            
            // searchResults is keyed by package id alone. With no framework given, a package
            // listed twice is searched twice, and the second result replaces the first.
            foreach (var (curTargetFramework, packageId) in PackagesToCache)
            {
                if(targetFramework is not null && curTargetFramework != targetFramework)
                    continue;

                var result = await _searchService.Search(packageId, ct);
                if (result is {Count: > 0})
                {
                    searchResults[packageId] = result;
                }
            }

            // The distinct frameworks, in PackagesToCache order (Net5, then NetFramework), each
            // get one UpdateCache pass over the same search results.
            var targetFrameworks = targetFramework is not null ? new[] { targetFramework.Value } : PackagesToCache.Select(p => p.targetFramework).Distinct().ToArray();

            foreach (var tf in targetFrameworks)
            {
                await UpdateCache(searchResults, tf);
            }
        }
        
        private async Task UpdateCache(Dictionary<string, IReadOnlyCollection<PackageSearchResult>> searchResults, TargetFramework targetFramework)
        {
            var restoreResults = new Dictionary<string, PackageSearchResult>();

            foreach (var (packageName, results) in searchResults)
            {
                // Search returns results newest first, so the break keeps the highest version that
                // restores with files and passes the signature check. For example, if 23.10 fails
                // its check on one feed, 23.4 from another feed is cached instead.
                foreach (var searchResult in results)
                {
                    var restoreResult = await RestorePackage(packageName, searchResult.Feed, targetFramework, searchResult.Version.ToString());
                    if (restoreResult is { RestoredFiles: { } } && restoreResult.RestoredFiles.Any())
                    {
                        if (CheckSignatures && !CheckNugetPackageSignature(restoreResult))
                        {
                            Trace.TraceWarning($"Skipped package {packageName} from feed {searchResult.Feed.Name}, signature check failed");
                        }
                        else
                        {
                            searchResult.Files = restoreResult.RestoredFiles;
                            restoreResults[searchResult.PackageId] = searchResult;
                            break;
                        }
                    }
                }
            }

            // Only packages that restored successfully appear here, each stored with its version
            // string and restored file paths.
            _persistenceService.Update(targetFramework, restoreResults.ToDictionary(p => p.Key, p => new PackageCacheEntry(p.Key)
            {
                Version = p.Value.Version.ToString(),
                Files = p.Value.Files?.ToList()
            }));
        }

        private bool CheckNugetPackageSignature(PackageRestoreResult restoreResult)
        {
            var packageDir = restoreResult.InstallDir;
            return CheckNugetPackageSignature(_fileSystem, _publicKeyProvider, packageDir, out _);
        }

        internal static bool CheckNugetPackageSignature(IFileSystem fileSystem, IFileCertificatePublicKeyProvider publicKeyProvider, string packageDir, out System.Security.Cryptography.X509Certificates.X509Certificate2? certificate)
        {
            certificate = default;
            bool result = true;
            
            // A missing signature file counts as a failed check, so unsigned packages are never
            // cached while CheckSignatures is set.
            string nugetSignatureFile = fileSystem.Path.GetFullPath(fileSystem.Path.Combine(packageDir, SignatureFileName));

            if  (!fileSystem.File.Exists(nugetSignatureFile))
            {
                Trace.TraceWarning("Missing nuget package signature from " + packageDir);
                return false;
            }

            // Any exception from reading or decoding the signature also yields false, so a corrupt
            // file rejects that package instead of ending the whole update.
            try
            {
                result = publicKeyProvider.TryGetKnownCertificate(nugetSignatureFile, out certificate);
                if(!result)
                {
                    // No known certificates were found, mark the file as unsafe
                    Trace.TraceError($"Unrecognized signature of file {nugetSignatureFile}: {certificate}");
                }
            }
            catch(Exception ex)
            {
                result = false;
                ex.Trace("Platform signature check");
            }
            
            return result;
        }

        /// <summary>
        /// Compared by exact string against the certificate's reported thumbprint in
        /// FileCertificatePublicKeyProvider.
        /// </summary>
        internal static readonly string[] KnownThumbPrints = {"6925669EE4A007D9057FC0916CC72AC90FDCC17E"};

        private async Task<PackageRestoreResult?> RestorePackage(string packageName, IFeed feed, TargetFramework targetFramework, string packageVersion)
        {
            if (_feedHelper is null)
                return null;

            // Each package and feed gets its own folder under cacheDir/packageName/sanitized feed
            // name, so restores from different feeds land apart.
            var cacheDir = _persistenceService.GetCacheDirectory(targetFramework);
            var restoreFolderName = GetRestoreFolderName(feed.Name);
            var restoreDir = Path.Combine(cacheDir, packageName, restoreFolderName);
            
            _fileSystem.Directory.CreateDirectory(restoreDir);
            // Asks for exactly the searched version, with this feed as the only package source.
            var command = new InstallPackageCommand(targetFramework, nameof(PackageCacheService), restoreDir,
                new[] { _feedHelper.GetPackageSource(feed.Source, feed.Credential) },
                new [] { new Package(packageName, packageVersion) });
            var installResult = await _packageManager.InstallPackages(command);

            // The install result may list more packages than the requested one; only an entry with
            // the requested id counts as success.
            var package = installResult.Packages.FirstOrDefault(p => p.Id == packageName);
            if (package == default)
            {
                Trace.TraceWarning($"{nameof(PackageCacheService)}: Failed to restore {packageName} from feed {feed.Name}");
                return null;
            }
            
            // RestoredFiles keeps only the assemblies for which installDir.IsPathBaseOf holds, and
            // UpdateCache treats an empty list as a failed restore.
            var installDir = _fileSystem.Path.Combine(installResult.RootDestinationFolder, packageName, package.Version);

            return new PackageRestoreResult(packageName, installDir, installResult.Assemblies.Where(a => installDir.IsPathBaseOf(a)).ToList());
        }

        internal static string GetRestoreFolderName(string? feedName)
        {
            if (feedName == null)
                feedName = string.Empty;
            
            // Strips every character invalid in file names or paths on the current OS, then turns
            // spaces into underscores; for example, "a/b c" becomes "ab_c".
            string invalidCharPattern = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            var rgx = new System.Text.RegularExpressions.Regex($"[{System.Text.RegularExpressions.Regex.Escape(invalidCharPattern)}]");
            var sanitizedName = rgx.Replace(feedName, "").Replace(' ', '_');

            // A name that sanitizes to nothing, including null or empty, becomes the first 8
            // characters of its SHA-256 hash, so the folder name is stable per feed; other names
            // are cut to 24 characters.
            if (string.IsNullOrWhiteSpace(sanitizedName))
            {
                sanitizedName = HashUtils.ComputeSHA256Hash(feedName).Substring(0, 8);
            }
            else
            {
                sanitizedName = sanitizedName.Substring(0, Math.Min(24, sanitizedName.Length));
            }

            return sanitizedName;
        }

        public DateTime? GetLastCheckTime()
        {
            return _persistenceService.GetLastCheckTime();
        }

        private static TargetFramework RedirectTargetFramework(TargetFramework targetFramework)
        {
            // Net6 uses the Net5 package list and cache record; every other framework passes
            // through unchanged.
            if (targetFramework is TargetFramework.Net6)
                targetFramework = TargetFramework.Net5;

            return targetFramework;
        }
    }
}
