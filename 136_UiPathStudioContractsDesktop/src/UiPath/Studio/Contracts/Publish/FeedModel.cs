using UiPath.Models.NuGetFeed;

namespace UiPath.Studio.Contracts.Publish
{
    public enum PublishTarget
    {
        Orchestrator,
        Local,
        Custom
    }

    /// <summary>
    /// A feed that a package can be published to.
    /// </summary>
    public class FeedModel
    {
        public string Name { get; set; }
        public string FeedUrl { get; set; }
        public string FeedId { get; set; }
        public string ApiKey { get; set; }
        public PackagePublishMethod PublishMethod { get; set; }
        public PublishTarget PublishTarget { get; set; }
    }
}
