using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Wrapper interface over <see cref="PackageMetadataResource"/> that can't be mocked
/// </summary>
public interface IPackageMetadataResource
{
    /// <summary>
    /// Same arguments as the NuGet call, so a test double can stand in for the sealed resource.
    /// </summary>
    Task<IPackageSearchMetadata> GetMetadataAsync(PackageIdentity packageIdentity, SourceCacheContext sourceCacheContext, ILogger log, CancellationToken token);
}
