using System.Diagnostics;
using NuGet.Common;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using UiPath.NuGet;
using UiPath.PackageExplorer.Core.Models;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.PackageExplorer.Core.Services;

/// <summary>
/// Searches one feed (a server or a local folder) through the feed's own search.
/// </summary>
[DebuggerDisplay("Feed Source = {_feedName}")]
public sealed class SingleFeedSearchService : ISingleFeedSearchService
{
    private readonly SourceRepository _sourceRepository;
    private readonly SourceCacheContext _sourceCacheContext;
    private readonly ICredential _credential;
    private readonly string _feedName;

    private PackageSearchResource _searchResource;
    private PackageMetadataResource _metadataResource;
    private bool _isDisposed;

    public SingleFeedSearchService(string source, ICredential credential = null, string sourceName = null)
    {
        _sourceCacheContext = new SourceCacheContext();
        _credential = credential;
        _feedName = sourceName;
        _sourceRepository = FeedHelper.GetSourceRepository(source, credential);
    }

    public async Task<PackagesSearchResult> SearchAsync(FeedSearchParams feedSearchParams, CancellationToken ct)
    {
        try
        {
            var searchResource = _searchResource ??= await _sourceRepository.GetResourceAsync<PackageSearchResource>(ct);
            var found = await searchResource.SearchAsync(feedSearchParams.SearchTerm ?? string.Empty,
                                                         new SearchFilter(feedSearchParams.IncludePrerelease),
                                                         feedSearchParams.Skip,
                                                         feedSearchParams.Take,
                                                         Logger,
                                                         ct);

            return new PackagesSearchResult(found.Where(p => p is not null)
                                                 .Select(p => new PackageInfo(p, feedSearchParams.TargetFramework, GetPackageDetailsAsync))
                                                 .ToList());
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex);
            return new PackagesSearchResult(ex, _feedName);
        }
    }

    public async Task<IEnumerable<IPackageInfo>> GetPackageVersionsAsync(string packageId,
                                                                         TargetFramework? targetFramework,
                                                                         bool includePrerelease,
                                                                         CancellationToken ct)
    {
        try
        {
            var all = await (await GetMetadataService(ct)).GetMetadataAsync(packageId, includePrerelease, false, _sourceCacheContext, Logger, ct);

            return all.Where(meta => meta is not null)
                      .Select(p => new PackageInfo(p, targetFramework, GetPackageDetailsAsync))
                      .Where(p => p.HasSameId(packageId) && p.IsTargetFrameworkCompatible)
                      .OrderByDescending(p => p)
                      .ToList();
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex);
            return Enumerable.Empty<IPackageInfo>();
        }
    }

    public async Task<IPackageInfo> GetPackageDetailsAsync(string packageId, TargetFramework? targetFramework, string version, CancellationToken ct)
    {
        try
        {
            var details = await (await GetMetadataService(ct)).GetMetadataAsync(new PackageIdentity(packageId, new NuGetVersion(version)),
                                                                              _sourceCacheContext,
                                                                              Logger,
                                                                              ct);
            if (details is null)
            {
                return null;
            }

            var packageInfo = new PackageInfo(details, targetFramework, null);

            return packageInfo.HasSameId(packageId) ? packageInfo : null;
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex);
            return null;
        }
    }

    public bool CredentialChanged(ICredential credential) =>
        (credential is not null && !credential.Equals(_credential)) ||
        (_credential is not null && !_credential.Equals(credential));

    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;
        _sourceCacheContext.Dispose();
    }

    private async Task<PackageMetadataResource> GetMetadataService(CancellationToken ct)
    {
        _metadataResource ??= await _sourceRepository.GetResourceAsync<PackageMetadataResource>(ct);

        return _metadataResource;
    }

    private static readonly ILogger Logger = TextLogger.Trace;
}
