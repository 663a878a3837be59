/*
 * Contract for reading and writing stored folders. Lookups go by internal Guid, numeric folder id
 * or folder key; create and update take command objects.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface IFolderService
    {
        Task<FolderDto> GetFolderByIdAsync(Guid id);
        Task<FolderDto> GetFolderByFolderIdAsync(long id);
        /// <summary>
        /// Separate lookup by numeric id for folders stored without a key.
        /// </summary>
        Task<FolderDto> GetKeylessFolderByFolderIdAsync(long id);
        Task<FolderDto> GetFolderByFolderKeyAsync(Guid folderKey);
        Task<FolderDto> CreateAsync(CreateFolder createFolder);
        Task<FolderDto> UpdateAsync(UpdateFolder updateFolder);
    }
}
