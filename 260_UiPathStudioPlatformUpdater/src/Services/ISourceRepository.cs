using System.Threading;
using System.Threading.Tasks;
using NuGet.Protocol.Core.Types;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Wrapper interface over <see cref="SourceRepository"/> that can't be mocked
/// </summary>
public interface ISourceRepository
{
    /// <summary>
    /// Either method may return null when the source lacks that resource.
    /// </summary>
    Task<IPackageMetadataResource> GetPackageMetadataResourceAsync(CancellationToken token);
    Task<IMetadataResource> GetMetadataResourceAsync(CancellationToken token);
}
