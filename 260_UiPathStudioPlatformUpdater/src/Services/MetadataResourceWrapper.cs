/*
 * Adapts NuGet's MetadataResource to the IMetadataResource interface so callers can depend on the
 * interface and substitute it in tests; each call is forwarded unchanged to the wrapped instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Wrapper class over <see cref="MetadataResource"/> that can't be mocked
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class MetadataResourceWrapper : IMetadataResource
{
    private readonly MetadataResource _metadataResource;

    public MetadataResourceWrapper(MetadataResource metadataResource)
    {
        _metadataResource = metadataResource;
    }

    public Task<NuGetVersion> GetLatestVersion(string packageId, bool includePrerelease, bool includeUnlisted, SourceCacheContext sourceCacheContext, ILogger log, CancellationToken token)
    {
        // The wrapped task is returned as is, so exceptions and cancellation reach the awaiting
        // caller without being caught or altered here.
        return _metadataResource.GetLatestVersion(packageId, includePrerelease, includeUnlisted, sourceCacheContext, log, token);
    }
}
