/*
 * Stores and reads orchestrator synchronization task records through a generic base entity
 * service. Each public method wraps a task id in an OrchestratorSynchronizationTaskKey, delegates
 * to a base helper and maps the resulting entity to a DTO. Two counting queries count a parent's
 * or a test set execution's tasks whose status is anything other than COMPLETED. The
 * key-to-predicate override supplies the filter for key-based lookups.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

[UnitOfWork]
public class
    OrchestratorSynchronizationTaskService : BaseEntityService<OrchestratorDbContext, OrchestratorSynchronizationTaskEntity, OrchestratorSynchronizationTaskDto, OrchestratorSynchronizationTaskKey>,
        IOrchestratorSynchronizationTaskService
{

    public OrchestratorSynchronizationTaskService(IDbContextProvider<OrchestratorDbContext> dbContextProvider, IServiceUtilities<OrchestratorSynchronizationTaskService> serviceUtilities) : 
        base(dbContextProvider, serviceUtilities)
    {
    }

    public async Task<OrchestratorSynchronizationTaskDto> CreateAsync(CreateOrchestratorSynchronizationTask createORSyncTask)
    {
        // The entity is created first and only then mapped, so the returned DTO reflects the
        // persisted entity.
        return MapToDto(await CreateEntityAsync(createORSyncTask));
    }

    public Task<OrchestratorSynchronizationTaskDto> GetAsync(long taskId)
    {
        return GetEntityAsDtoByIdAsync(new OrchestratorSynchronizationTaskKey(taskId));
    }

    public async Task<OrchestratorSynchronizationTaskDto> UpdateAsync(UpdateOrchestratorSynchronizationTask updateORSyncTask)
    {
        // The key is built from the command's own TaskId, so the command carries both the lookup
        // id and the new values.
        return MapToDto(await UpdateEntityAsync(updateORSyncTask, new OrchestratorSynchronizationTaskKey(updateORSyncTask.TaskId)));
    }

    public Task DeleteAsync(DeleteOrchestratorSynchronizationTask deleteORSyncTask)
    {
        return DeleteEntityAsync(deleteORSyncTask, new OrchestratorSynchronizationTaskKey(deleteORSyncTask.TaskId));
    }

    public async Task<int> GetActiveChildrenCount(long parentTaskId)
    {
        // Any status other than COMPLETED counts as active, so a parent with no children or only
        // completed ones yields 0.
        return await GetQueryable().CountAsync(ost => ost.ParentTaskId == parentTaskId && ost.Status != OrchestratorSynchronizationTaskStatus.COMPLETED);
    }

    public async Task<int> GetTasksCountForTestSetExecutionId(long testSetExecutionId)
    {
        // Completed tasks are excluded, so this returns 0 once every task for the execution has
        // completed.
        return await GetQueryable()
            .CountAsync(ost => ost.TestSetExecutionId == testSetExecutionId && ost.Status != OrchestratorSynchronizationTaskStatus.COMPLETED);
    }
    
    /// <summary>
    /// The key builds its own predicate, so key matching stays defined in one place.
    /// </summary>
    protected override System.Linq.Expressions.Expression<Func<OrchestratorSynchronizationTaskEntity, bool>> GetEntityIdPredicate(OrchestratorSynchronizationTaskKey id)
        => id.GetLogicPredicate();
}
