using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Wrapper interface over <see cref="MetadataResource"/> that can't be mocked
/// </summary>
public interface IMetadataResource
{
    /// <summary>
    /// Same arguments as the NuGet call, so a test double can stand in for the sealed resource.
    /// </summary>
    Task<NuGetVersion> GetLatestVersion(string packageId, bool includePrerelease, bool includeUnlisted, SourceCacheContext sourceCacheContext, ILogger log, CancellationToken token);
}
