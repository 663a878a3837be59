/*
 * Two flags for status queries, about using and refreshing a cache.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    public class GetStatusOptions : IGetStatusOptions
    {
        public bool CanUseCacheStaging { get; set; }

        public bool RefreshCache { get; set; }
    }
}
