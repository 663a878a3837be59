/*
 * Contract for reading, inserting, updating and deleting folders by key, each with an optional
 * cancellation token; the shown implementation returns null from the read when no folder exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.Application;

public interface IFoldersService
{
    Task<FolderModel> GetFolderAsync(Guid folderKey, CancellationToken cancellationToken = default);

    Task InsertAsync(FolderModel folderModel, CancellationToken cancellationToken = default);

    Task UpdateAsync(FolderModel folderModel, CancellationToken cancellationToken = default);

    Task DeleteAsync(FolderModel folderModel, CancellationToken cancellationToken = default);
}
