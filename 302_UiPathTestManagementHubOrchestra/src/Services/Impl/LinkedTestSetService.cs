using System;
using System.Collections.Generic;
using System.Linq;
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

/// <summary>
/// Links between orchestrator test sets and test management test sets. Links marked as deleted are
/// left out of every lookup.
/// </summary>
[UnitOfWork(true)]
public class LinkedTestSetService : BaseEntityWithIdService<OrchestratorDbContext, LinkedTestSetEntity, LinkedTestSetDto>, ILinkedTestSetService
{
    public LinkedTestSetService(IDbContextProvider<OrchestratorDbContext> dbContextProvider, IServiceUtilities<LinkedTestSetService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_LinkedTestSet;

    protected override IQueryable<LinkedTestSetEntity> GetQueryable() => base.GetQueryable().Where(e => !e.IsDeleted);

    public async Task<IList<LinkedTestSetWithFolderDto>> GetAllAsync()
    {
        var entities = await GetQueryable().Include(e => e.Folder).ToListAsync(CancellationToken);
        return _mapper.Map<IList<LinkedTestSetWithFolderDto>>(entities);
    }

    public async Task<LinkedTestSetWithFolderDto> GetByIdAsync(Guid id)
    {
        var entity = await GetQueryable().Include(e => e.Folder).SingleOrDefaultAsync(e => e.Id == id, CancellationToken);
        return _mapper.Map<LinkedTestSetWithFolderDto>(entity);
    }

    public async Task<LinkedTestSetDto> GetByProjectAndOrchestratorTestSetKeysAsync(Guid projectId, TestSetKeysDto testSetKeys)
    {
        var entity = await ByOrchestratorTestSetKeys(testSetKeys).FirstOrDefaultAsync(e => e.TmProjectId == projectId, CancellationToken);
        return MapToDto(entity);
    }

    public async Task<IEnumerable<LinkedTestSetDto>> GetByOrchestratorTestSetKeysAsync(TestSetKeysDto testSetKeys)
    {
        var entities = await ByOrchestratorTestSetKeys(testSetKeys).ToListAsync(CancellationToken);
        return entities.Select(MapToDto).ToList();
    }

    public async Task<LinkedTestSetDto> CreateAsync(CreateLinkedTestSet createCmd) => MapToDto(await CreateEntityAsync(createCmd));

    public async Task<LinkedTestSetDto> UpdateAsync(UpdateLinkedTestSet updateCmd) => MapToDto(await UpdateEntityAsync(updateCmd, updateCmd.Id));

    public async Task<LinkedTestSetDto> UpdateTmTestSetIdAsync(UpdateLinkedTestSetTmTestSetId updateCmd) => MapToDto(await UpdateEntityAsync(updateCmd, updateCmd.Id));

    public async Task<LinkedTestSetDto> UpdateAsDeletedAsync(UpdateAsDeletedLinkedTestSet updateCmd) => MapToDto(await UpdateEntityAsync(updateCmd, updateCmd.Id));

    /// <summary>
    /// Forgets when the links last changed, so the next test set poll fetches their assigned test
    /// cases again.
    /// </summary>
    public async Task InvalidateLinkedTestSetsAsync(params Guid[] ids)
    {
        using var uow = CreateTransactionUow();
        var entities = await GetQueryable().Where(e => ids.Contains(e.Id)).ToListAsync(CancellationToken);
        foreach (var entity in entities)
        {
            entity.LastModificationTime = DateTime.MinValue;
        }

        await uow.CompleteAsync(CancellationToken);
    }

    public async Task DeleteAsync(DeleteLinkedTestSet deleteCmd) => await DeleteEntityAsync(deleteCmd, deleteCmd.Id);

    /// <summary>
    /// The key is compared only where the command gives one: test sets known by their id alone match
    /// on it.
    /// </summary>
    private IQueryable<LinkedTestSetEntity> ByOrchestratorTestSetKeys(TestSetKeysDto testSetKeys)
    {
        var query = GetQueryable().Where(e => e.TestSetId == testSetKeys.TestSetId);
        return testSetKeys.TestSetKey.HasValue ? query.Where(e => e.TestSetKey == testSetKeys.TestSetKey) : query;
    }
}
