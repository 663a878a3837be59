/*
 * Searches a static feed by holding the whole package list in memory and filtering it locally. On
 * the first call of each search session, SearchAsync sends a HEAD request for the catalog file and
 * reloads only when the ETag is missing or has changed. A reload counts the entries in the catalog
 * JSON, asks the NuGet search resource for exactly that many results, and stores a stable-only
 * view beside each entry. Searches then match on id or title, rank by Jaro-Winkler similarity and
 * page the results. Version and detail lookups go straight to the NuGet metadata resource.
 */
using System.Diagnostics;
using System.Net.Http.Headers;

using NuGet.Common;
using NuGet.Configuration;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;

using UiPath.NuGet;
using UiPath.PackageExplorer.Core.Models;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.App.Search;
using UiPath.Studio.Contracts;

namespace UiPath.PackageExplorer.Core.Services;

[DebuggerDisplay("StaticFeed Source = {_feedName}")]
public sealed class StaticFeedSearchService : ISingleFeedSearchService
{
    private readonly SourceRepository _sourceRepository;
    private readonly SourceCacheContext _sourceCacheContext;
    private readonly ICredential? _credential;
    private readonly string? _feedName;

    // sleet.packageindex.json
    private readonly Uri _packageCatalogUri;

    private PackageSearchResource? _searchResource;
    private PackageMetadataResource? _metadataResource;
    /// <summary>
    /// Sorted snapshot of the whole feed. It is null until the first load and is replaced as a
    /// unit, so SearchAsync copies it to a local before use.
    /// </summary>
    private IReadOnlyList<CachedPackage>? _packages;
    /// <summary>
    /// ETag returned by the HEAD request that preceded the last successful load, compared ordinally
    /// to decide whether to reload.
    /// </summary>
    private string? _lastKnownETag;
    /// <summary>
    /// Session whose freshness was already checked, so later pages of that session skip the HEAD
    /// request.
    /// </summary>
    private Guid? _lastCheckedSessionId;
    /// <summary>
    /// Together with _lastSearchCount, lets IsSearchSessionFinished spot that the previous page of
    /// the same session came back short.
    /// </summary>
    private Guid? _lastSearchSessionId;
    private int _lastSearchCount;
    private bool _isDisposed;

    /// <summary>
    /// StableMetadata holds the result of AtLatestStable, which is null for prerelease-only
    /// packages; the OfType filter in SearchAsync drops those entries.
    /// </summary>
    private sealed record CachedPackage(IPackageSearchMetadata Metadata,
                                        IPackageSearchMetadata StableMetadata);

    public StaticFeedSearchService(string source,
                                   ICredential? credential = null,
                                   string? sourceName = null)
    {
        // Used only by GetPackageDetailsAsync and disposed in Dispose.
        _sourceCacheContext = new NullSourceCacheContext();
        _credential = credential;
        _feedName = sourceName;
        _sourceRepository = FeedHelper.GetSourceRepository(source, credential);

        _packageCatalogUri = new Uri(new Uri(source), "sleet.packageindex.json");
    }

    public async Task<PackagesSearchResult> SearchAsync(FeedSearchParams feedSearchParams,
                                                        CancellationToken ct)
    {
        try
        {
            // Example: with Take 20, if the previous call in this session returned 7 items, there
            // are no more pages and an empty result comes back without filtering.
            if (IsSearchSessionFinished(feedSearchParams.SearchSessionId, feedSearchParams.Take))
            {
                return PackagesSearchResult.Empty;
            }

            // A null session id never triggers a refresh, so such calls use whatever snapshot
            // already exists, or get an empty list if none was ever loaded.
            if (feedSearchParams.SearchSessionId != null &&
                feedSearchParams.SearchSessionId != _lastCheckedSessionId)
            {
                // Static feeds are immutable between package publishes so once we have a cache load we can
                // reuse it for the whole session.
                await RefreshIfStaleAsync(ct);
                // Set only after a refresh succeeds, so when the refresh throws, the next call in
                // the session tries again.
                _lastCheckedSessionId = feedSearchParams.SearchSessionId;
            }

            var packages = _packages;
            if (packages == null || packages.Count == 0)
            {
                // A zero count makes the next page of this session count as finished for any
                // positive Take.
                _lastSearchCount = 0;
                return new PackagesSearchResult(Enumerable.Empty<IPackageInfo>().ToList());
            }

            IEnumerable<CachedPackage> filtered = packages;
            if (!string.IsNullOrEmpty(feedSearchParams.SearchTerm))
            {
                var term = feedSearchParams.SearchTerm;
                // Case-insensitive substring match. A null Title makes the null-conditional
                // comparison false, so such a package can match only by id.
                filtered = filtered.Where(p =>
                    p.Metadata.Identity.Id?.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    p.Metadata.Title?.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            // Without prerelease, the stable view replaces the latest version, and packages with
            // no stable version are left out.
            IEnumerable<IPackageSearchMetadata> search = feedSearchParams.IncludePrerelease
                    ? filtered.Select(p => p.Metadata)
                    : filtered.Select(p => p.StableMetadata).OfType<IPackageSearchMetadata>();

            // OrderByDescending is a stable sort, so equal scores keep the case-insensitive id
            // order set at load time. Skip and Take are applied after ranking, so paging depends
            // on the snapshot staying the same across a session.
            var packagesList = search
                .OrderByDescending(p => JaroWinkler.RateSimilarity(p.Title ?? p.Identity.Id,
                                                                   feedSearchParams.SearchTerm))
                .Skip(feedSearchParams.Skip)
                .Take(feedSearchParams.Take)
                .Select(p => new PackageInfo(p,
                                             feedSearchParams.TargetFramework,
                                             GetPackageDetailsAsync))
                .ToList();

            _lastSearchCount = packagesList.Count;

            return new PackagesSearchResult(packagesList);
        }
        catch (OperationCanceledException)
        {
            // Clearing the session makes the next call not count as a finished session.
            _lastSearchSessionId = null;
            throw;
        }
        catch (Exception ex)
        {
            // Other failures are logged and returned inside the result together with the feed
            // name, whereas cancellation is rethrown.
            _lastSearchSessionId = null;
            Trace.WriteLine(ex);
            return new PackagesSearchResult(ex, _feedName);
        }
    }

    public async Task<IEnumerable<IPackageInfo>> GetPackageVersionsAsync(string packageId,
                                                                         TargetFramework? targetFramework,
                                                                         bool includePrerelease,
                                                                         CancellationToken ct)
    {
        // A fresh no-cache context per call makes version lists come from the server; the finally
        // block disposes it.
        var context = new SourceCacheContext { NoCache = true };
        try
        {
            var metaService = await GetMetadataService(ct);
            // The third argument excludes unlisted versions.
            var all = await metaService.GetMetadataAsync(packageId,
                                                         includePrerelease,
                                                         false,
                                                         context,
                                                         Logger,
                                                         ct);

            // Drops records with another id or an incompatible framework, and orders newest first
            // using PackageInfo's own comparison.
            return all.Where(meta => meta is not null)
                      .Select(p => new PackageInfo(p, targetFramework, GetPackageDetailsAsync))
                      .Where(p => p.HasSameId(packageId) && p.IsTargetFrameworkCompatible)
                      .OrderByDescending(p => p)
                      .ToList();
        }
        catch (Exception ex)
        {
            // Every failure, including cancellation, yields an empty list instead of an exception.
            Trace.WriteLine(ex);
            return Enumerable.Empty<IPackageInfo>();
        }
        finally
        {
            context?.Dispose();
        }
    }

    public async Task<IPackageInfo?> GetPackageDetailsAsync(string packageId,
                                                            TargetFramework? targetFramework,
                                                            string version,
                                                            CancellationToken ct)
    {
        try
        {
            var metaService = await GetMetadataService(ct);
            // Exact identity lookup. An unparsable version string throws in NuGetVersion, and the
            // catch below turns that into null.
            var details = await metaService.GetMetadataAsync(new PackageIdentity(packageId, new NuGetVersion(version)),
                                                             _sourceCacheContext,
                                                             Logger,
                                                             ct);

            if (details is null)
            {
                return null;
            }

            // No details callback is passed, since this object is itself the detailed result.
            var packageInfo = new PackageInfo(details, targetFramework, null);

            // A record whose id differs from the one requested is discarded.
            if (!packageInfo.HasSameId(packageId))
            {
                return null;
            }

            return packageInfo;
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex);
            return null;
        }
    }

    /// <summary>
    /// True when exactly one side is null or the two differ, and false when both are null or equal;
    /// a stored null with a non-null argument hits the first clause.
    /// </summary>
    public bool CredentialChanged(ICredential? credential) =>
        (credential is not null && !credential.Equals(_credential)) ||
        (_credential is not null && !_credential.Equals(credential));

    public void Dispose()
    {
        // Repeated calls return at once.
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        _sourceCacheContext?.Dispose();
    }

    private async Task LoadPackagesAsync(string? serverETag, CancellationToken ct)
    {
        // The catalog count becomes the Take of the search, so one request returns the whole feed.
        // A missing count aborts the load.
        var packageCount = await GetPackageCountAsync(ct)
            ?? throw new InvalidOperationException($"Could not retrieve package count from {_packageCatalogUri} for feed '{_feedName}'.");

        // An empty query with prerelease included returns every package, each at the version the
        // search resource reports for it.
        var searchResult = await (await GetSearchService(ct)).SearchAsync(string.Empty,
                                                                          new SearchFilter(true),
                                                                          0,
                                                                          packageCount,
                                                                          Logger,
                                                                          ct);

        var rawMetadata = searchResult.Where(r => r is not null)
                                      .OrderBy(r => r.Identity.Id,
                                               StringComparer.OrdinalIgnoreCase)
                                      .ToList();

        // Zero results against a non-zero count counts as a failure so that an empty snapshot is
        // not cached; an empty catalog still loads an empty list.
        if (rawMetadata.Count == 0 && packageCount > 0)
        {
            throw new InvalidOperationException(
                $"Catalog at {_packageCatalogUri} reports {packageCount} packages but search returned 0 for feed '{_feedName}'.");
        }

        var withFlags = new List<CachedPackage>(rawMetadata.Count);
        foreach (var meta in rawMetadata)
        {
            // Versions are fetched one package after another to build the stable view.
            var versions = await meta.GetVersionsAsync();
            withFlags.Add(new CachedPackage(meta, AtLatestStable(meta, versions)));
        }

        // The snapshot and ETag are assigned only after the whole load succeeds, so a failure
        // keeps the previous ones.
        _packages = withFlags.AsReadOnly();
        _lastKnownETag = serverETag;
    }

    // For pre-release Metadata, returns the "latest stable" version's metadata record.
    // For a package with only pre-release versions, or whose latest stable version couldn't be resolved, this
    // is null because there is no stable version to show in the default search.
    internal static IPackageSearchMetadata? AtLatestStable(
        IPackageSearchMetadata metadata,
        IEnumerable<VersionInfo> versions)
    {
        if (!metadata.Identity.Version.IsPrerelease)
        {
            return metadata;
        }

        // Max picks the highest stable version under NuGet ordering, and gives null when there is
        // none. Example: 1.0.0, 1.2.0 and 2.0.0-beta yield 1.2.0.
        var latestStable = versions.Select(v => v.Version)
                                   .Where(v => !v.IsPrerelease)
                                   .Max();

        if (latestStable == null)
        {
            return null;
        }

        // Works on a clone so the cached prerelease record is left unchanged. Only the identity is
        // replaced; title and other fields stay those of the prerelease record.
        if (PackageSearchMetadataBuilder.FromMetadata(metadata).Build() is not PackageSearchMetadataBuilder.ClonedPackageSearchMetadata clone)
        {
            return null;
        }

        clone.Identity = new PackageIdentity(metadata.Identity.Id, latestStable);

        return clone;
    }

    private async Task RefreshIfStaleAsync(CancellationToken ct)
    {
        try
        {
            var serverETag = await GetServerETagAsync(ct);

            // A reload is skipped only when a snapshot exists, the server sent an ETag and it
            // equals the stored one. A server without ETags therefore causes a reload in every
            // session.
            if (_packages != null &&
                !string.IsNullOrEmpty(serverETag) &&
                string.Equals(_lastKnownETag, serverETag, StringComparison.Ordinal))
            {
                return;
            }

            await LoadPackagesAsync(serverETag, ct);
        }
        catch (OperationCanceledException)
        {
            // Cancellation passes through without being logged as a refresh failure.
            throw;
        }
        catch (Exception ex)
        {
            Trace.WriteLine($"Refresh failed for feed '{_feedName}'. Reason: {ex}");
            throw;
        }
    }

    private async Task<string?> GetServerETagAsync(CancellationToken ct)
    {
        // Each request uses a short-lived client over the repository's handler. GetHttpClientAsync
        // passes false, so disposing the client leaves the handler usable.
        using var client = await GetHttpClientAsync(ct);
        using var req = new HttpRequestMessage(HttpMethod.Head, _packageCatalogUri);
        // No-cache asks intermediaries to revalidate, so a stale ETag is not reported.
        req.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };

        using var resp = await client.SendAsync(req,
                                                HttpCompletionOption.ResponseHeadersRead,
                                                ct);
        if (!resp.IsSuccessStatusCode)
        {
            Trace.WriteLine($"A request to {_packageCatalogUri} returned {(int)resp.StatusCode} {resp.StatusCode} for feed '{_feedName}'.");

            // This throws instead of returning null, so SearchAsync's general catch reports the
            // failure as an error result.
            throw new HttpRequestException($"A request to {_packageCatalogUri} returned {(int)resp.StatusCode} {resp.StatusCode} for feed '{_feedName}'.");
        }

        // Takes the first ETag value exactly as sent, quotes included, and compares it only as an
        // opaque string.
        return resp.Headers.TryGetValues("ETag", out var values)
            ? values.FirstOrDefault()
            : null;
    }

    private async Task<int?> GetPackageCountAsync(CancellationToken ct)
    {
        using var client = await GetHttpClientAsync(ct);
        using var req = new HttpRequestMessage(HttpMethod.Get, _packageCatalogUri);
        req.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };

        using var resp = await client.SendAsync(req,
                                                HttpCompletionOption.ResponseHeadersRead,
                                                ct);
        if (!resp.IsSuccessStatusCode)
        {
            Trace.WriteLine($"A request to {_packageCatalogUri} returned {(int)resp.StatusCode} {resp.StatusCode} for feed '{_feedName}'.");

            // Null makes LoadPackagesAsync throw.
            return null;
        }

        var json = await resp.Content.ReadAsStringAsync();
        var packages = Newtonsoft.Json.Linq.JObject.Parse(json)["packages"];

        // The count is the number of properties in the "packages" object; an object with two keys
        // gives 2.
        return packages is Newtonsoft.Json.Linq.JObject packagesObj
            ? packagesObj.Count
            : HandleParsingError(_packageCatalogUri, _feedName);

        static int? HandleParsingError(Uri uri, string? feedName)
        {
            Trace.WriteLine($"Response from {uri} (feed '{feedName}') is missing the 'packages' object.");

            return null;
        }
    }

    private async Task<HttpClient> GetHttpClientAsync(CancellationToken ct)
    {
        var resource = await _sourceRepository.GetResourceAsync<HttpHandlerResource>(ct);
        // Passing false keeps the handler alive after the client is disposed.
        return new HttpClient(resource.MessageHandler, false);
    }

    private async Task<PackageSearchResource> GetSearchService(CancellationToken ct)
    {
        // Resolved on first use and reused afterwards.
        _searchResource ??= await _sourceRepository.GetResourceAsync<PackageSearchResource>(ct);

        return _searchResource;
    }

    private async Task<PackageMetadataResource> GetMetadataService(CancellationToken ct)
    {
        _metadataResource ??= await _sourceRepository.GetResourceAsync<PackageMetadataResource>(ct);

        return _metadataResource;
    }

    /// <summary>
    /// True only when the same session called before and that call returned fewer than take items.
    /// A null session is never finished.
    /// </summary>
    private bool IsSearchSessionFinished(Guid? searchSessionId, int take)
    {
        if (searchSessionId == null)
        {
            return false;
        }

        var isLastPage = false;

        if (_lastSearchSessionId == searchSessionId)
        {
            isLastPage = _lastSearchCount < take;
        }

        // The session is recorded on every call, so the first page of a new session is never
        // treated as finished.
        _lastSearchSessionId = searchSessionId;

        return isLastPage;
    }

    /// <summary>
    /// A single trace logger is shared by all NuGet calls in this class.
    /// </summary>
    private static readonly ILogger Logger = TextLogger.Trace;
}
