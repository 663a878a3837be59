/*
 * Folder-level authorization contract. IsAuthorizedInFolderAsync answers with a bool, while the
 * Authorize methods return no result. They cover reading, creating under an optional parent,
 * editing, deleting, moving to an optional destination, and checking named permissions across one
 * or more folders.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Interfaces
{
    public interface IFoldersPermissionChecker
    {
        Task<bool> IsAuthorizedInFolderAsync(long folderId, string permission);

        Task AuthorizeInFolderAsync(IEnumerable<long> folderIds, params string[] permissions);

        Task AuthorizeGetAsync(long folderId);

        Task AuthorizeCreateAsync(long? parentId);

        Task AuthorizeEditAsync(long folderId);

        Task AuthorizeEditAsync(IEnumerable<long> folderIds);

        Task AuthorizeDeleteAsync(long folderId);

        Task AuthorizeMoveAsync(long folderId, long? destinationFolderId);

        Task AuthorizeFolderScopedAsync(long folderId, params string[] permissions);
    }
}
