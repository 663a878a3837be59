/*
 * Adapts NuGet's SourceRepository to ISourceRepository, resolving resources from the wrapped
 * repository and handing them back inside the matching mockable wrappers, so callers depend only
 * on interfaces.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Protocol.Core.Types;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Wrapper class over <see cref="SourceRepository"/> that can't be mocked
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class SourceRepositoryWrapper : ISourceRepository
{
    private readonly SourceRepository _wrappedItem;

    public SourceRepositoryWrapper(SourceRepository wrappedItem)
    {
        _wrappedItem = wrappedItem;
    }

    public async Task<IPackageMetadataResource> GetPackageMetadataResourceAsync(CancellationToken token)
    {
        PackageMetadataResource packageMetadataResource = await _wrappedItem.GetResourceAsync<PackageMetadataResource>(token);
        // When the repository returns no resource, the result is null rather than a wrapper around
        // null, so callers must check it.
        return packageMetadataResource == null ? null : new PackageMetadataResourceWrapper(packageMetadataResource);
    }

    public async Task<IMetadataResource> GetMetadataResourceAsync(CancellationToken token)
    {
        MetadataResource metadataResource = await _wrappedItem.GetResourceAsync<MetadataResource>(token);
        // The same null rule applies to the metadata resource.
        return metadataResource == null ? null : new MetadataResourceWrapper(metadataResource);
    }
}
