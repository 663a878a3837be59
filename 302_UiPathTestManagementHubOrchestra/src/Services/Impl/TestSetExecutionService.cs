/*
 * Stores and updates test set execution records. Reads load a record by batch key or id with its
 * folder, or by test execution id through a join. The two mark methods each set one flag and
 * commit in a transaction. Two scan queries find records whose synchronization is not complete.
 * Status updates go through UpdateSafe, which gates the change on synchronization state and status
 * finality and copies the caller's version into the concurrency check before the base update runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using TestSetExecutionEntity = UiPath.TestManagementHub.Orchestrator.Domain.TestSetExecutionEntity;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

[UnitOfWork(true)]
public class TestSetExecutionService(IDbContextProvider<OrchestratorDbContext> dbContextProvider, IServiceUtilities<TestSetExecutionService> serviceUtilities)
    : BaseEntityWithIdService<OrchestratorDbContext, TestSetExecutionEntity, TestSetExecutionDto>(dbContextProvider, serviceUtilities), ITestSetExecutionService
{

    /// <summary>
    /// Error code the base service uses when a lookup by id finds no record.
    /// </summary>
    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_TestSetExecution_Orchestrator;

    public async Task<TestSetExecutionDto> CreateTestSetExecutionAsync(CreateTestSetExecution createTestSetExecution)
    {
        var entity = await CreateEntityAsync(createTestSetExecution);
        return MapToDto(entity);
    }

    public async Task<TestSetExecutionWithFolderDto?> GetByBatchExecutionKeyAsync(Guid batchExecutionKey)
    {
        // SingleOrDefaultAsync throws if more than one record shares the batch key, so batch keys
        // are expected to be unique.
        var entity = await GetQueryable()
            .Include(lts => lts.Folder)
            .Where(tse => tse.BatchExecutionKey == batchExecutionKey)
            .SingleOrDefaultAsync(CancellationToken);
        return _mapper.Map<TestSetExecutionWithFolderDto>(entity);
    }

    public async Task<TestSetExecutionWithFolderDto?> GetByIdAsync(Guid id)
    {
        var entity = await GetQueryable().Include(lts => lts.Folder).FirstOrDefaultAsync(GetEntityIdPredicate(id), CancellationToken);
        return _mapper.Map<TestSetExecutionWithFolderDto>(entity);
    }

    public async Task<TestSetExecutionDto?> MarkSynchronizationCompleteAsync(Guid id)
    {
        using var uow = CreateTransactionUow();
        var entity = await FindEntityByIdAsync(id);
        if (entity == null)
        {
            return null;
        }
        entity.SynchronizationComplete = true;
        await uow.SaveChangesAsync(CancellationToken);
        await uow.CompleteAsync(CancellationToken);
        return MapToDto(entity);
    }

    public async Task<TestSetExecutionDto?> MarkTestSetReExecutionAsync(Guid id)
    {
        using var uow = CreateTransactionUow();
        var entity = await FindEntityByIdAsync(id);
        if (entity == null)
        {
            return null;
        }
        // Clears the re-execution flag rather than setting it, so a re-execution is recorded as no
        // longer running.
        entity.IsReExecutionRunning = false;
        await uow.SaveChangesAsync(CancellationToken);
        await uow.CompleteAsync(CancellationToken);
        return MapToDto(entity);
    }

    /// <summary>
    /// Scans the half-open id range (markerId, markerIdUpperBound] in ascending order: with
    /// markerId 10 and upper bound 20, it returns the unsynchronized record with the smallest id
    /// from 11 to 20.
    /// </summary>
    public async Task<TestSetExecutionDto?> GetFirstSynchronizationIncompleteTestSetExecution(long markerId, long markerIdUpperBound)
    {
        var entity = await GetQueryable()
            .Where(x => !x.SynchronizationComplete && x.TestSetExecutionId > markerId && x.TestSetExecutionId <= markerIdUpperBound)
            .OrderBy(x => x.TestSetExecutionId)
            .FirstOrDefaultAsync(CancellationToken);
        return MapToDto(entity);
    }

    /// <summary>
    /// Returns the batch key of the earliest unsynchronized execution started before the marker
    /// time. If there is none, it returns the key of the latest execution before that time. If no
    /// execution precedes the marker, the projected FirstOrDefaultAsync yields Guid.Empty.
    /// </summary>
    public async Task<Guid> GetFirstSynchronizationIncompleteTestSetExecutionBefore(DateTime markerStartTime)
    {
        var entity = await GetQueryable()
            .Where(x => !x.SynchronizationComplete && x.StartTime < markerStartTime)
            .OrderBy(x => x.StartTime)
            .FirstOrDefaultAsync();

        if (entity != null)
        {
            return entity.BatchExecutionKey;
        }

        var batchExecutionKey = await GetQueryable()
            .Where(x => x.StartTime < markerStartTime)
            .OrderByDescending(x => x.StartTime)
            .Select(x => x.BatchExecutionKey)
            .FirstOrDefaultAsync();

        return batchExecutionKey;
    }

    public async Task<TestSetExecutionIdWithFolderKeysDto> GetOrchTestSetExecutionIdWithFolderAsync(Guid testExecutionId)
    {
        // Joins test set executions to test executions on the set id, so the record found is the
        // parent of the given test execution.
        var result = await GetQueryable()
            .Include(x => x.Folder)
            .Join(
                GetDbContext().TestExecutions,
                tse => tse.Id,
                te => te.TestSetExecutionId,
                (tse, te) => new { tse, te })
            .Where(x => x.te.Id == testExecutionId)
            .Select(x => new { x.tse.Folder, x.tse.TestSetExecutionId })
            .FirstOrDefaultAsync();

        if (result == null)
        {
            // No matching test execution yields id 0 with no folder rather than null.
            return new TestSetExecutionIdWithFolderKeysDto(0, null);
        }

        var folder = new FolderKeysDto(result.Folder.FolderId, result.Folder.FolderKey);

        return new TestSetExecutionIdWithFolderKeysDto(result.TestSetExecutionId, folder);
    }

    public async Task<(bool success, TestSetExecutionDto testSetExecution)> TryUpdateTestSetExecutionAsync(UpdateTestSetExecution updateTestSetExecution)
        => await UpdateSafe(updateTestSetExecution.BatchExecutionKey, updateTestSetExecution.Status, updateTestSetExecution);

    public async Task<(bool success, TestSetExecutionDto testSetExecution)> TryUpdateTestSetExecutionStatusAsync(
        UpdateTestSetExecutionStatus updateTestSetExecutionStatus)
        => await UpdateSafe(
            updateTestSetExecutionStatus.BatchExecutionKey, updateTestSetExecutionStatus.Status, updateTestSetExecutionStatus);

    /// <summary>
    /// Runs for update commands. A version supplied on a VersionedEntityCommand becomes the entry's
    /// original Version, so a concurrency check on Version compares against the caller's value
    /// instead of the freshly loaded one.
    /// </summary>
    protected override Task OnBeforeUpdate(TestSetExecutionEntity entity, ICommand command)
    {
        // for exclusive lock with retry requirements
        if (command is VersionedEntityCommand updateCommand && updateCommand.Version != null)
        {
            GetDbContext().Entry(entity).OriginalValues["Version"] = updateCommand.Version;
        }

        return base.OnBeforeUpdate(entity, command);
    }

    /// <summary>
    /// Returns false when no record has the batch key or synchronization is already complete. It
    /// also returns false when a final status would move back to a non-final one: a record in a
    /// final status cannot take a non-final target, while a final-to-final update is allowed.
    /// </summary>
    private async Task<(bool Success, TestSetExecutionDto? EntityAfterOperation)> UpdateSafe(
        Guid batchExecutionKey, TestExecutionStatus targetStatus, VersionedEntityCommand command)
    {
        using var uow = CreateTransactionUow();

        var entity = await GetQueryable().Where(tse => tse.BatchExecutionKey == batchExecutionKey)
            .SingleOrDefaultAsync(CancellationToken);

        if (entity?.SynchronizationComplete != false || (entity.Status.IsFinal() && !targetStatus.IsFinal()))
        {
            return (false, MapToDto(entity!));
        }

        // Keeps the caller's version so the command object is unchanged afterwards, even if the
        // update throws.
        var commandOriginalVersion = command.Version;
        try
        {
            // With no version given, the loaded version is used, so the concurrency check still
            // catches changes made between this load and the save.
            command.Version ??= entity.Version;

            var updatedEntity = await UpdateEntityAsync(command, entity.Id);

            // Commits the transaction unit of work opened at the start; leaving the method without
            // this call skips the commit.
            await uow.CompleteAsync(CancellationToken);

            return (true, MapToDto(updatedEntity));
        }
        finally
        {
            // Restores a null version so a retry with the same command picks up the version
            // reloaded on that attempt.
            command.Version = commandOriginalVersion;
        }
    }

    public async Task<TestSetExecutionWithFolderDto> TryResetTestSetExecutionAsync(ResetTestSetExecution command)
    {
        return await ResetSafe(command);
    }

    /// <summary>
    /// Updates by command id with no synchronization or status gate and no transaction unit of work
    /// of its own, unlike UpdateSafe.
    /// </summary>
    private async Task<TestSetExecutionWithFolderDto> ResetSafe(ResetTestSetExecution command)
    {
        var mapper = _mapper;
        var entity = await UpdateEntityAsync(command, command.Id);
        return mapper.Map<TestSetExecutionWithFolderDto>(entity);
    }
}
