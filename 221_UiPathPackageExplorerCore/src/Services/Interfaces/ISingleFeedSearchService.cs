using UiPath.PackageExplorer.Core.Models;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Searches one feed, given by its source.
    /// </summary>
    public interface ISingleFeedSearchService : IPackageSearchService, IDisposable
    {
        Task<PackagesSearchResult> SearchAsync(FeedSearchParams feedSearchParams, CancellationToken ct);

        /// <summary>
        /// The versions of a package that suit the target framework, newest first.
        /// </summary>
        Task<IEnumerable<IPackageInfo>> GetPackageVersionsAsync(string packageId, TargetFramework? targetFramework, bool includePrerelease, CancellationToken ct);

        /// <summary>
        /// Whether the feed's credential is no longer the one this service was made with.
        /// </summary>
        bool CredentialChanged(ICredential credential);
    }

    public static class SingleFeedSearchServiceExtensions
    {
        /// <summary>A search of the feed for the term: a page of take packages after skip.</summary>
        public static Task<PackagesSearchResult> SearchAsync(this ISingleFeedSearchService searchService, string searchTerm, bool includePrerelease,
            int skip, int take, CancellationToken ct) =>
            searchService.SearchAsync(new FeedSearchParams { SearchTerm = searchTerm, IncludePrerelease = includePrerelease, Skip = skip, Take = take }, ct);
    }
}
