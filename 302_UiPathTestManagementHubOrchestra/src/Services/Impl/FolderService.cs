/*
 * Looks up, creates and updates folder records through the generic entity service base, turning
 * each stored entity into a FolderDto before returning it. Lookups go either by the Guid id
 * through the base class or by a query over GetQueryable on the numeric folder id or the folder
 * key. Create and update hand the command to the base and map the resulting entity.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

[UnitOfWork(true)]
public class FolderService : BaseEntityWithIdService<OrchestratorDbContext, FolderEntity, FolderDto>, IFolderService
{
    public FolderService(IDbContextProvider<OrchestratorDbContext> dbContextProvider, IServiceUtilities<FolderService> serviceUtilities) : base(dbContextProvider, serviceUtilities) { }
    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_Folder;

    public async Task<FolderDto> GetFolderByIdAsync(Guid id)
    {
        var entity = await FindEntityByIdAsync(id);

        return _mapper.Map<FolderDto>(entity);
    }

    public async Task<FolderDto> GetFolderByFolderIdAsync(long id)
    {
        // SingleOrDefaultAsync yields null when no folder has this id, and throws if more than one
        // does.
        var entity = await GetQueryable()
            .SingleOrDefaultAsync(f => f.FolderId == id);

        return _mapper.Map<FolderDto>(entity);
    }

    public async Task<FolderDto> GetKeylessFolderByFolderIdAsync(long id)
    {
        // Matches only a folder with this id whose FolderKey is null, so a keyed folder with the
        // same id is skipped.
        var entity = await GetQueryable()
            .SingleOrDefaultAsync(f => f.FolderId == id && f.FolderKey == null);

        return _mapper.Map<FolderDto>(entity);
    }


    public async Task<FolderDto> GetFolderByFolderKeyAsync(Guid folderKey)
    {
        var entity = await GetQueryable()
            .SingleOrDefaultAsync(f => f.FolderKey == folderKey);

        return _mapper.Map<FolderDto>(entity);
    }

    public async Task<FolderDto> CreateAsync(CreateFolder createFolder)
    {
        var entity = await CreateEntityAsync(createFolder);
        return MapToDto(entity);
    }

    public async Task<FolderDto> UpdateAsync(UpdateFolder updateFolder)
    {
        // The entity to change is picked by the Id carried on the command itself.
        var entity = await UpdateEntityAsync(updateFolder, updateFolder.Id);
        return MapToDto(entity);
    }
}
