using System.Collections.Generic;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Shared.Publish.Models;

namespace UiPath.Studio.App.Desktop.Publish.Services
{
    /// <summary>
    /// Which feed a publish offers first, and the addresses of its local and custom feeds.
    /// </summary>
    public interface IFeedRecommendationService
    {
        /// <summary>The feed to select among the offered ones.</summary>
        FeedModel GetFeed(IEnumerable<FeedModel> feeds, PublishOutputType publishOutputType);

        /// <summary>The folder that the local feed publishes to.</summary>
        PublishUriEntry GetPredefinedCustomFeedUri(PublishOutputType publishOutputType);

        /// <summary>The custom feed to offer: the one published to last.</summary>
        PublishUriEntry GetCustomFeedUri(PublishOutputType publishOutputType);
    }
}
