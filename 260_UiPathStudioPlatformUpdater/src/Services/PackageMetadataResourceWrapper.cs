/*
 * Adapts NuGet's PackageMetadataResource to the IPackageMetadataResource interface so callers can
 * depend on the interface and substitute it in tests; the single call is forwarded unchanged to
 * the wrapped instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Wrapper class over <see cref="PackageMetadataResource"/> that can't be mocked
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class PackageMetadataResourceWrapper : IPackageMetadataResource
{
    private readonly PackageMetadataResource _packageMetadataResource;

    public PackageMetadataResourceWrapper(PackageMetadataResource packageMetadataResource)
    {
        _packageMetadataResource = packageMetadataResource;
    }

    public Task<IPackageSearchMetadata> GetMetadataAsync(PackageIdentity packageIdentity, SourceCacheContext sourceCacheContext, ILogger log, CancellationToken token)
    {
        // The wrapped task is returned without awaiting, so any exception or cancellation surfaces
        // directly to whoever awaits the result.
        return _packageMetadataResource.GetMetadataAsync(packageIdentity, sourceCacheContext, log, token);
    }
}
