/*
 * Resolves an Orchestrator folder to its local FolderDto, creating or updating the stored row as
 * needed. The overloads taking an OrchestratorExecutionSyncContext memoize results in its
 * SynchronizedFolders dictionary, so a folder is resolved once per sync context, then delegate to
 * the uncached overloads. Those find the stored row through GetFolder, create it when absent,
 * update it when HasChanged reports a difference, and otherwise return it unchanged. A
 * duplicate-key failure on create or update is absorbed by re-reading the row.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

public class FolderFacade : IFolderFacade
{
    private readonly IFolderService _folderService;
    private readonly IOrchestratorRestService _orchestratorRestService;
    private readonly IOperationContextAccessor _contextAccessor;
    private readonly IMapper _mapper;

    public FolderFacade(
        IFolderService folderService,
        IOrchestratorRestService orchestratorRestService,
        IOperationContextAccessor contextAccessor,
        IMapper mapper)
    {
        _folderService = folderService;
        _orchestratorRestService = orchestratorRestService;
        _contextAccessor = contextAccessor;
        _mapper = mapper;
    }

    public async Task<FolderDto> GetOrUpsertFolderAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, long orchestratorFolderId)
    {
        // The id is turned into folder keys, so results land in the same dictionary that the
        // FolderKeysDto overload reads and fills.
        if (!orchestratorSyncContext.SynchronizedFolders.TryGetValue(orchestratorFolderId.FolderKeys(), out var folder))
        {
            folder = await GetOrUpsertFolderAsync(orchestratorFolderId);
            orchestratorSyncContext.SynchronizedFolders.Add(orchestratorFolderId.FolderKeys(), folder);
        }

        return folder;
    }

    public async Task<FolderDto> GetOrUpsertFolderAsync(long orchestratorFolderId)
    {
        var folders = await _orchestratorRestService.GetFoldersAsync(orchestratorFolderId);

        // When folders are returned, Single() expects exactly one and throws if the REST call
        // yields more than one for the id.
        if (folders.Any())
        {
            return await GetOrUpsertFolderAsync(folders.Single());
        }

        // When Orchestrator returns nothing, a placeholder carrying only the id and a fixed
        // display name is stored, so the caller still gets a local folder.
        return await GetOrUpsertFolderAsync(new OrchestratorFolderDto
        {
            Id = orchestratorFolderId,
            DisplayName = "unknownToOrchestrator",
        });
    }

    public async Task<FolderDto> GetOrUpsertFolderAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, FolderKeysDto folderKeys)
    {
        if (!orchestratorSyncContext.SynchronizedFolders.TryGetValue(folderKeys, out var folder))
        {
            folder = await GetOrUpsertFolderAsync(folderKeys);
            orchestratorSyncContext.SynchronizedFolders.Add(folderKeys, folder);
        }

        return folder;
    }

    public async Task<FolderDto> GetOrUpsertFolderAsync(FolderKeysDto folderKeys)
    {
        var folderFromDb = await GetFolder(folderKeys);

        try
        {
            if (folderFromDb is null)
            {
                // No stored row exists, so one is created from the keys alone, with the command
                // context taken from the current operation.
                var createFolder = new CreateFolder
                {
                    FolderId = folderKeys.FolderId,
                    FolderKey = folderKeys.FolderKey,
                }.UseCommandContext(_contextAccessor);

                var result = await _folderService.CreateAsync(createFolder);

                return result;
            }

            if (folderFromDb.HasChanged(folderKeys))
            {
                // An already stored FolderKey is kept, and the incoming key only fills it in when
                // the stored one is null.
                var updateFolder = new UpdateFolder
                {
                    Id = folderFromDb.Id,
                    FolderId = folderKeys.FolderId,
                    FolderKey = folderFromDb.FolderKey ?? folderKeys.FolderKey
                }.UseCommandContext(_contextAccessor);

                return await _folderService.UpdateAsync(updateFolder);
            }
        }
        catch (Exception ex) when (ex.IsDuplicateKeyException())
        {
            // Another writer stored the same folder between the read and the write, so the row it
            // wrote is read back instead of failing the sync.
            return await GetFolder(folderKeys);
        }

        return folderFromDb;
    }

    private async Task<FolderDto> GetOrUpsertFolderAsync(OrchestratorFolderDto folder)
    {
        var folderKeys = folder.FolderKeys();
        var folderFromDb = await GetFolder(folderKeys);

        try
        {
            if (folderFromDb is null)
            {
                // Unlike the keys-only path, the create command is built from the full
                // Orchestrator folder through AutoMapper.
                var createFolder = _mapper.Map<CreateFolder>(folder);
                var result = await _folderService.CreateAsync(createFolder);

                return result;
            }

            if (folderFromDb.HasChanged(folder))
            {
                var updateFolder = _mapper.Map<UpdateFolder>(folder);
                // The Id comes from the stored row, not from the Orchestrator folder, so the
                // update targets the existing record.
                updateFolder.Id = folderFromDb.Id;

                return await _folderService.UpdateAsync(updateFolder);
            }
        }
        catch (Exception ex) when (ex.IsDuplicateKeyException())
        {
            return await GetFolder(folderKeys);
        }

        return folderFromDb;
    }

    private async Task<FolderDto> GetFolder(FolderKeysDto folderKeys)
    {
        // With a key, lookup by key comes first and falls back to the keyless lookup by FolderId,
        // so a row stored before its key was known is still found. Without a key, only the keyless
        // lookup is used.
        return folderKeys.FolderKey is not null
            ? await _folderService.GetFolderByFolderKeyAsync(folderKeys.FolderKey.Value) ?? await _folderService.GetKeylessFolderByFolderIdAsync(folderKeys.FolderId)
            : await _folderService.GetKeylessFolderByFolderIdAsync(folderKeys.FolderId);
    }
}
