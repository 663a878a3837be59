/*
 * Declares async existence check, read, write and removal of a package's binary content as a
 * stream, keyed by its definition entity, with each call taking an optional cancellation token.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server.Stores
{
    public interface IPackageContentStore
    {
        Task<bool> ExistsAsync(IPackageDefinitionEntity package, CancellationToken cancellationToken = default);
        Task<Stream> GetAsync(IPackageDefinitionEntity package, CancellationToken cancellationToken = default);
        Task PutAsync(IPackageDefinitionEntity package, Stream stream, CancellationToken cancellationToken = default);
        Task DeleteAsync(IPackageDefinitionEntity package, CancellationToken cancellationToken = default);
    }
}
