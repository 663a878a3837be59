/*
 * Supplies NuGet sources: fixed defaults, or per-job sources built from given feeds.
 */
using NuGet.Configuration;

namespace UiPath.RemoteDebugging.Agent.Services;

public interface IFeedsProvider
{
    Task<IEnumerable<PackageSource>> GetFeedsAsync(Guid masterJobId, IEnumerable<string> feeds);
    IEnumerable<PackageSource> GetPredefinedFeeds();
}
