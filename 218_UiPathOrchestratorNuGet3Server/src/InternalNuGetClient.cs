/*
 * Serves read queries for the packages stored on one internal feed. Each query normalizes the
 * package id and version and delegates to a package definition store for metadata and a package
 * content store for the package files. Exact-version lookups use ToLowerNormalizedString, the same
 * form that ReadPackageDefinition stores in NormalizedVersion. Found definitions are wrapped in
 * PackageDefinitionWrapper before being returned, and each query writes a debug line only when
 * debug logging is on. Publishing is handed to an InternalNuGetPublisher that is built over the
 * same feed and stores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using NuGet.Versioning;

using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server.Stores;
using UiPath.Orchestrator.Packages;

using ILogger = Castle.Core.Logging.ILogger;

namespace UiPath.Orchestrator.NuGet3.Server
{
    /// <summary>
    ///     The purpose of this class is to query packages published on the local/internal NuGet feed.
    /// </summary>
    public sealed class InternalNuGetClient : INuGetClient, ISupportsRawQuery
    {
        private readonly IPackageDefinitionStore _definitionStore;
        private readonly ILogger _logger;
        /// <summary>
        /// Built in the constructor over the same feed, stores and logger, so publishing and
        /// querying work against the same stores.
        /// </summary>
        private readonly InternalNuGetPublisher _publisher;
        private readonly IPackageContentStore _contentStore;

        public InternalNuGetClient(InternalFeedInfo feed, IPackageDefinitionStore packageDefinitionStore, 
            IPackageContentStore packageContentStore, ILogger logger)
        {
            Feed = feed;
            _definitionStore = packageDefinitionStore;
            _contentStore = packageContentStore;
            _publisher = new InternalNuGetPublisher(feed, packageDefinitionStore, packageContentStore, logger);
            _logger = logger;
        }

        public InternalFeedInfo Feed { get; }

        public INuGetPublisher Publisher => _publisher;

        /// <summary>
        /// Without a version, existence is decided by the definition store alone, across any
        /// version. With a version, the definition must be found and its content must also exist in
        /// the content store, so a definition whose file is missing counts as absent.
        /// </summary>
        public async Task<bool> ExistsAsync(string packageId, NuGetVersion version = null,
            bool includeUnlisted = true, CancellationToken token = default)
        {
            var pid = Normalizer.NormalizePackageId(packageId);
            bool exists = false;

            if (version == null)
            {
                exists = await _definitionStore.ExistsAsync(pid, null, includeUnlisted, token);
            }
            else
            {
                var normalizedVersion = version.ToLowerNormalizedString();
                var package = await _definitionStore.FindAsync(pid, normalizedVersion, token);
                exists = package != null && await _contentStore.ExistsAsync(package, token);
            }

            // The IsDebugEnabled check skips building the format arguments when debug logging is
            // off.
            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat(CultureInfo.InvariantCulture, "Exists(id:{id}, version:{version}, unlisted:{includeUnlisted})={exists}",
                    packageId, version, includeUnlisted, exists);
            }

            return exists;
        }

        public async Task<NuGetVersion> GetLatestVersionAsync(
            string packageId, bool includePrerelease = true, bool includeUnlisted = false, CancellationToken token = default)
        {
            var latestVersion = await _definitionStore.GetLatestVersionAsync(
                Normalizer.NormalizePackageId(packageId), includePrerelease, includeUnlisted, token);

            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat(CultureInfo.InvariantCulture, "GetLatestVersion(id:{id}, prerelease:{includePrerelease}, unlisted:{includeUnlisted})={version}",
                    packageId, includePrerelease, includeUnlisted, latestVersion);
            }

            return latestVersion.ToNuGetVersion();
        }

        /// <summary>
        /// Returns one entry per distinct requested id, compared case-insensitively and keyed by
        /// the first spelling seen. Ids for which the store reports no latest version stay mapped
        /// to null. For ["A", "a", "B"], when the store returns a version only for a, the result is
        /// {A: that version, B: null}.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, NuGetVersion>> GetLatestVersionsAsync(IEnumerable<string> packageIds,
            bool includePrerelease = true, bool includeUnlisted = false, CancellationToken token = default)
        {
            var result = packageIds
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToDictionary(x => x, _ => (NuGetVersion) null, StringComparer.OrdinalIgnoreCase);
            var ids = result.Keys.Select(Normalizer.NormalizePackageId).ToList();
            var latestVersions = await _definitionStore.GetLatestVersionsAsync(ids, includePrerelease, includeUnlisted, token);

            // Store ids are written through the case-insensitive dictionary, so a normalized id
            // that differs from the requested one only in case updates the requested entry.
            foreach (var (id, version) in latestVersions)
            {
                result[id] = version.ToNuGetVersion();
            }

            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat(CultureInfo.InvariantCulture,
                    "GetLatestVersions(ids: @{ids}, prerelease={includePrerelease}, unlisted={includeUnlisted}) found {itemCount} packages",
                    result.Keys, includePrerelease, includeUnlisted, latestVersions.Count);
            }

            return result;
        }

        /// <summary>
        /// Looks up one exact version and returns null rather than throwing when no definition
        /// matches.
        /// </summary>
        public async Task<IPackageMetadata> GetMetadataAsync(string packageId, NuGetVersion version, CancellationToken token = default)
        {
            var package = await _definitionStore.FindAsync(Normalizer.NormalizePackageId(packageId), version.ToLowerNormalizedString(), token);
            var result = package == null ? null : new PackageDefinitionWrapper(package);
            
            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat(CultureInfo.InvariantCulture, "GetMetadata(id:{id}, version:{version})={@package}",
                    packageId, version, result);
            }

            return result;
        }

        /// <summary>
        /// totalCount is passed through from the store alongside the page; it is not the length of
        /// the returned list.
        /// </summary>
        public async Task<PackageMetadataPage> GetMetadataAsync(
            string packageId, PackageVersionsFilter filter = null, CancellationToken token = default)
        {
            var (packages, totalCount) =
                await _definitionStore.FindAsync(Normalizer.NormalizePackageId(packageId), filter, token: token);

            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat(CultureInfo.InvariantCulture, "GetMetadata(id:{id}, filter={@filter}) returned {itemCount} packages",
                    packageId, filter, packages.Count);
            }

            return new PackageMetadataPage(
                packages.Select(x => new PackageDefinitionWrapper(x)).ToList(),
                totalCount);
        }

        /// <summary>
        /// Each search hit holds a sequence of definitions, and only the first one is wrapped into
        /// the page. The total count is passed through from the store.
        /// </summary>
        public async Task<PackageMetadataPage> SearchAsync(SearchOptions searchOptions, CancellationToken token = default)
        {
            var searchResult = await _definitionStore.SearchAsync(searchOptions, false, token);

            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat(CultureInfo.InvariantCulture, "Search({@searchOptions}) returned {itemCount} from a total of {totalCount} packages",
                    searchOptions, searchResult.Packages.Count, searchResult.TotalCount);
            }

            return new PackageMetadataPage(
                searchResult.Packages.Select(x => new PackageDefinitionWrapper(x.First())).ToList(),
                searchResult.TotalCount);
        }
        
        public Task<int> CountAsync(CancellationToken token = default)
        {
            return _definitionStore.CountAsync(token);
        }
        
        /// <summary>
        /// Throws the feed's package-not-found error when no definition matches, before the content
        /// store is touched. Cancellation is checked again after the lookup, so a cancelled request
        /// does not open the content.
        /// </summary>
        public async Task<Stream> GetContentStreamAsync(
            string packageId, NuGetVersion version, bool buffered = true, CancellationToken token = default)
        {
            var normalizedVersion = version.ToLowerNormalizedString();
            var entity = await _definitionStore.FindAsync(Normalizer.NormalizePackageId(packageId), normalizedVersion, token);

            if (entity == null)
            {
                throw Errors.PackageNotFound(Feed, packageId, version);
            }

            token.ThrowIfCancellationRequested();
            
            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat(CultureInfo.InvariantCulture, "GetContentStream(id:{id}, version:{version}, buffered:{buffered})",
                    packageId, version, buffered);
            }

            return await _contentStore.GetAsync(entity, token);
        }
        
        /// <summary>
        /// Raw queries come straight from the definition store, with no id normalization or
        /// logging, for callers that compose their own LINQ over them.
        /// </summary>
        public IQueryable GetRawQuery(bool includePrerelease) => _definitionStore.GetRawQuery(includePrerelease);
        
        public IQueryable GetRawQuery(string packageId) => _definitionStore.GetRawQuery(packageId);
    }
}
