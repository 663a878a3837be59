/*
 * Finds the newest version of a package on every enabled feed except those in SkippedFeeds,
 * querying the feeds in parallel. Each feed yields at most one result: its latest listed version,
 * prereleases included, kept only when the metadata names the expected author. A failing feed is
 * logged and cancellation is swallowed, so the caller always gets a list, possibly empty, sorted
 * newest first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.PackageExplorer;
using UiPath.Studio.Platform.Updater.Models;
using UiPath.Studio.Platform.Updater.Services.Interfaces;

namespace UiPath.Studio.Platform.Updater.Services
{
    public sealed class PackageSearchService : IPlatformPackageSearchService
    {
        /// <summary>
        /// Matched against each feed's source by exact, case-sensitive string comparison.
        /// </summary>
        internal static readonly string[] SkippedFeeds =
        {
            "https://api.nuget.org/v3/index.json",
        };

        private readonly IFeedService _feedService;
        private readonly IFeedHelper _feedHelper;

        public PackageSearchService(IFeedService feedService, IFeedHelper feedHelper)
        {
            _feedService = feedService;
            _feedHelper = feedHelper;
        }

        public async Task<IReadOnlyCollection<PackageSearchResult>> Search(string packageId, CancellationToken ct)
        {
            // A ConcurrentBag because feed tasks add results concurrently; its order is arbitrary
            // until the sort below.
            var allResults = new ConcurrentBag<PackageSearchResult>();

            // Catches per feed so one failing feed is logged and skipped; an exception escaping
            // ForEachAsync would stop the remaining feeds.
            async Task TryFindOnFeed(IFeed feed, CancellationToken lambdaCt)
            {
                try
                {
                    var result = await GetLatestPackage(feed, packageId, lambdaCt);
                    if (result != null)
                    {
                        allResults.Add(result);
                    }
                }
                catch (OperationCanceledException)
                {
                    // only expected to happen if the app is closed
                }
                catch (Exception ex)
                {
                    ex.Trace(nameof(TryFindOnFeed));
                }
            }

            try
            {
                // Uses ForEachAsync's default degree of parallelism; when ct is cancelled the loop
                // ends early, and results gathered so far are still returned.
                await Parallel.ForEachAsync(
                    _feedService.GetAllEnabled()
                        .Where(f => !SkippedFeeds.Contains(f.Source)),
                    ct,
                    async (feed, lambdaCt) => { await TryFindOnFeed(feed, lambdaCt); });
            }
            catch (OperationCanceledException)
            {
                // only expected to happen if the app is closed
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(Search));
            }

            var results = allResults.ToList();
            // Descending, because b is compared to a: 23.10.2 sorts before 23.4.0.
            // PackageCacheService relies on this order to try the newest version first.
            results.Sort((a, b) => b.Version.CompareTo(a.Version));

            Trace.TraceInformation($"Available {packageId} versions: "
                                   + string.Join(", ", results.Select(p => $"{p.Version} from {p.Feed.Name}")));

            return results;
        }

        private async ValueTask<PackageSearchResult?> GetLatestPackage(
            IFeed feed, string packageId, CancellationToken cancellationToken = default)
        {
            var repository = _feedHelper.GetSourceRepository(feed.Source, feed.Credential);

            if (repository is null)
            {
                return null;
            }

            var metadataResource = await repository.GetMetadataResourceAsync(cancellationToken);

            if (metadataResource is null)
            {
                return null;
            }

            // One cache context serves both metadata requests for this feed.
            var sourceCacheContext = new SourceCacheContext();

            // Unlisted versions are ignored, and a prerelease may be the latest.
            var latestVersion = await metadataResource.GetLatestVersion(
                packageId,
                includePrerelease: true,
                includeUnlisted: false,
                sourceCacheContext,
                UiPath.NuGet.TextLogger.Trace,
                cancellationToken);

            if (latestVersion == null)
            {
                return null;
            }

            var packageMetadataResource = await repository.GetPackageMetadataResourceAsync(cancellationToken);

            if (packageMetadataResource is null)
            {
                return null;
            }

            // A second request fetches that one version's metadata so its authors can be checked.
            var package = await packageMetadataResource.GetMetadataAsync(new PackageIdentity(packageId, latestVersion), sourceCacheContext,
                UiPath.NuGet.TextLogger.Trace, cancellationToken);

            if (package is null)
            {
                return null;
            }

            // Exact, case-sensitive comparison against the whole authors string, so several
            // authors or different casing reject the package.
            if (package.Authors != "UiPath")
            {
                return null;
            }

            // The version comes from the returned identity. The feed is kept so the restore can
            // install from that same source.
            return new PackageSearchResult(packageId, package.Identity.Version, feed);
        }
    }
}
