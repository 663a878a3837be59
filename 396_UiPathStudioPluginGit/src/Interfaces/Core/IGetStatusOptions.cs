/*
 * Two flags for a status lookup: whether staging cache may be used, and whether the cache is
 * refreshed.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    public interface IGetStatusOptions
    {
        bool CanUseCacheStaging { get; }

        bool RefreshCache { get; }
    }
}
