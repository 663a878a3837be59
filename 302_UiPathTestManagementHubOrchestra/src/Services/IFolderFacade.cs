/*
 * Contract that returns a folder, creating or updating the stored copy as needed, looked up by an
 * Orchestrator numeric folder id or by folder keys. Two overloads take an
 * OrchestratorExecutionSyncContext for sync runs; the other two need no context.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;

namespace UiPath.TestManagementHub.Orchestrator.Services;
public interface IFolderFacade
{
    Task<FolderDto> GetOrUpsertFolderAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, long orchestratorFolderId);
    Task<FolderDto> GetOrUpsertFolderAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, FolderKeysDto folderKeys);
    Task<FolderDto> GetOrUpsertFolderAsync(FolderKeysDto folderKeys);
    Task<FolderDto> GetOrUpsertFolderAsync(long orchestratorFolderId);
}
