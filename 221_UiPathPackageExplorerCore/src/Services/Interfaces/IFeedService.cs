namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// The configured feeds.
    /// </summary>
    public interface IFeedService
    {
        /// <summary>
        /// Raised when the feeds are loaded or saved.
        /// </summary>
        event EventHandler FeedsUpdated;

        /// <summary>
        /// Whether the feeds have been loaded.
        /// </summary>
        bool IsInitialized { get; }

        IEnumerable<IFeed> GetAllEnabled();

        /// <summary>
        /// Stores the feeds and loads them back.
        /// </summary>
        void Save(IEnumerable<IFeed> feeds);
    }
}
