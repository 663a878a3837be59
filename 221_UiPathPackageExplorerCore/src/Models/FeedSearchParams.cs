using UiPath.Shared;

namespace UiPath.PackageExplorer.Core.Models
{
    /// <summary>
    /// One page of a search in a feed. The pages of one search share its session id.
    /// </summary>
    public sealed class FeedSearchParams
    {
        public string SearchTerm { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
        public bool IncludePrerelease { get; set; }
        public TargetFramework? TargetFramework { get; set; }
        public Guid? SearchSessionId { get; set; }
    }
}
