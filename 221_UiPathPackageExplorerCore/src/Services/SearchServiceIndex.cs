using System.Collections.Concurrent;
using UiPath.PackageExplorer.Core.Services.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// One search service per feed source, kept while the feed's credential and search capabilities stay
    /// the same: a static feed is searched through its own catalog, any other on the server.
    /// </summary>
    public sealed class SearchServiceIndex : ISearchServiceIndex
    {
        private readonly IFeedService _feedService;
        private readonly IFeedSearchCapabilityService _feedSearchCapabilityService;
        private readonly ConcurrentDictionary<string, ISingleFeedSearchService> _searchServices = new();

        public SearchServiceIndex(IFeedService feedService, IFeedSearchCapabilityService feedSearchCapabilityService)
        {
            _feedService = feedService;
            _feedSearchCapabilityService = feedSearchCapabilityService;
        }

        public ISingleFeedSearchService GetSearchService(IFeed feed)
        {
            _feedSearchCapabilityService.TryGetCapabilities(feed, out var capabilities);
            var requiresLocalCatalogSearch = capabilities.RequiresLocalCatalogSearch;
            var key = FeedHelper.FormatSource(feed.Source);

            return _searchServices.AddOrUpdate(
                key,
                _ => Create(feed, requiresLocalCatalogSearch),
                (_, existing) =>
                {
                    if (!existing.CredentialChanged(feed.Credential) &&
                        existing is StaticFeedSearchService == requiresLocalCatalogSearch)
                    {
                        return existing;
                    }

                    existing.Dispose();
                    return Create(feed, requiresLocalCatalogSearch);
                });
        }

        public IAllDependenciesSearchService GetAllDependenciesSearchService()
        {
            return new AllDependenciesSearchService(_feedService.GetAllEnabled().Select(GetSearchService).ToList());
        }

        private static ISingleFeedSearchService Create(IFeed feed, bool requiresLocalCatalogSearch)
        {
            return requiresLocalCatalogSearch
                ? new StaticFeedSearchService(feed.Source, feed.Credential, feed.Name)
                : new SingleFeedSearchService(feed.Source, feed.Credential, feed.Name);
        }
    }
}
