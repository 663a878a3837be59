using UiPath.PackageExplorer.Core.Services.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// The feeds as the persistence service stores them, read on first use.
    /// </summary>
    public sealed class FeedService : IFeedService
    {
        private readonly IFeedPersistanceService _feedPersistanceService;
        private readonly object _lock = new();
        private IReadOnlyList<IFeed> _feeds;

        public event EventHandler FeedsUpdated;

        public bool IsInitialized => _feeds != null;

        public FeedService(IFeedPersistanceService feedPersistanceService)
        {
            _feedPersistanceService = feedPersistanceService;
        }

        public IEnumerable<IFeed> GetAllEnabled()
        {
            return GetAll().Where(feed => feed.IsEnabled);
        }

        public void Save(IEnumerable<IFeed> feeds)
        {
            _feedPersistanceService.Save(feeds.ToList());
            Reload();
        }

        private IReadOnlyList<IFeed> GetAll()
        {
            return _feeds ?? Reload();
        }

        private IReadOnlyList<IFeed> Reload()
        {
            IReadOnlyList<IFeed> feeds;
            lock (_lock)
            {
                feeds = _feeds = _feedPersistanceService.Load().ToList();
            }

            FeedsUpdated?.Invoke(this, EventArgs.Empty);

            return feeds;
        }
    }
}
