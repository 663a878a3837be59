/*
 * Stores, looks up and updates test case execution records through EF Core, returning them as
 * DTOs. Lookups go by job key, by test set execution id, or by unique id plus test set execution
 * and variation. Each write opens a transaction unit of work, saves, and then completes it. Both
 * status update entry points go through UpdateSafe, which will not move a final status back to a
 * non-final one. UpdateSafe relies on OnBeforeUpdate to put the command's Version into EF's
 * original values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl
{
    [UnitOfWork]
    public class TestCaseExecutionService : BaseEntityWithIdService<OrchestratorDbContext, TestCaseExecutionEntity, TestCaseExecutionDto>, ITestCaseExecutionService
    {
        public TestCaseExecutionService(IDbContextProvider<OrchestratorDbContext> dbContextProvider, IServiceUtilities<TestCaseExecutionService> serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        { }

        protected override string ErrorMessageNotFound => ErrorCodes.NotFound_TestCaseExecution_Orchestrator;

        public async Task<TestCaseExecutionDto> CreateTestCaseExecutionAsync(CreateTestCaseExecution createTestCaseExecution)
        {
            var createdEntity = await CreateEntityAsync(createTestCaseExecution);

            return MapToDto(createdEntity);
        }

        public async Task<TestCaseExecutionDto> GetByJobKeyAsync(Guid jobKey)
        {
            // SingleOrDefaultAsync throws if two rows share the job key. With no match, null is
            // passed to the mapper.
            var entity = await GetQueryable().Where(tse => tse.JobKey == jobKey).SingleOrDefaultAsync(CancellationToken);

            return _mapper.Map<TestCaseExecutionDto>(entity);
        }

        public async Task<IEnumerable<TestCaseExecutionDto>> GetByTestSetExecutionId(Guid testSetExecutionId)
        {
            var entities = await GetQueryable().Where(tse => tse.TestSetExecutionId == testSetExecutionId).ToArrayAsync(CancellationToken);

            return _mapper.Map<IEnumerable<TestCaseExecutionDto>>(entities);
        }

        public async Task<TestCaseExecutionDto> GetByUniqueIdTestSetExecutionIdVariationId(Guid uniqueId, Guid testSetExecutionId, string? variationId = null)
        {
            // An empty variation id is turned into null, so a caller passing an empty string
            // matches the same rows as one passing null.
            if (variationId == string.Empty) variationId = null;

            // Unlike the job-key lookups, FirstOrDefaultAsync tolerates several matching rows and
            // returns one of them.
            var entity = await GetQueryable().FirstOrDefaultAsync(tce => tce.UniqueId == uniqueId
                                                                         && tce.TestSetExecutionId == testSetExecutionId
                                                                         && tce.DataVariationIdentifier == variationId, CancellationToken);

            return _mapper.Map<TestCaseExecutionDto>(entity);
        }

        public async Task<TestCaseExecutionDto?> MarkSynchronizationCompleteAsync(Guid jobKey)
        {
            using IUnitOfWork uow = CreateTransactionUow();

            var entity = await GetQueryable().Where(tse => tse.JobKey == jobKey).SingleOrDefaultAsync(CancellationToken);

            // Returning here disposes the unit of work without completing it, so nothing is
            // committed.
            if (entity == null)
            {
                return null;
            }

            entity.SynchronizationComplete = true;
            // Changes are saved first and the transaction is committed by CompleteAsync; skipping
            // the second call would leave the change uncommitted when the unit of work is
            // disposed.
            await uow.SaveChangesAsync(CancellationToken);
            await uow.CompleteAsync(CancellationToken);

            return MapToDto(entity);
        }

        public async Task<(TestCaseExecutionDto, bool)> TryUpdateTestCaseExecutionAsync(UpdateTestCaseExecution updateTestCaseExecutionStatus)
        {
            // Both try-update methods share UpdateSafe and differ only in the command type they
            // pass through.
            return await UpdateSafe(updateTestCaseExecutionStatus.JobKey, targetStatus: updateTestCaseExecutionStatus.Status, command: updateTestCaseExecutionStatus);
        }

        public async Task<(TestCaseExecutionDto, bool)> TryUpdateTestCaseExecutionStatusAsync(UpdateTestCaseExecutionStatus updateTestCaseExecutionStatus)
        {
            return await UpdateSafe(updateTestCaseExecutionStatus.JobKey, targetStatus: updateTestCaseExecutionStatus.Status, command: updateTestCaseExecutionStatus);
        }

        public async Task BulkDeleteAsync(IEnumerable<Guid> testCaseExecutionIds)
        {
            using IUnitOfWork uow = CreateTransactionUow();

            // The id list becomes a Contains filter over Id. An empty list loads and removes
            // nothing.
            var testCaseExecutions = await GetQueryable().Where(tcl => testCaseExecutionIds.Contains(tcl.Id)).ToArrayAsync();

            // Entities are loaded first so that RemoveRange works on tracked instances.
            GetDbContext().RemoveRange(testCaseExecutions);
            GetDbContext().SaveChanges();
            await uow.CompleteAsync(CancellationToken);
        }

        public async Task<TestCaseExecutionDto?> UpdateTestCaseExecutionAsync(Guid id, Guid jobKey, long testCaseExecutionId)
        {
            using IUnitOfWork uow = CreateTransactionUow();

            // A missing id yields null without completing the unit of work.
            var entity = await FindEntityByIdAsync(id);

            if (entity == null)
            {
                return null;
            }

            entity.JobKey = jobKey;
            entity.TestCaseExecutionId = testCaseExecutionId;
            await uow.SaveChangesAsync(CancellationToken);
            await uow.CompleteAsync(CancellationToken);

            return MapToDto(entity);
        }

        protected override Task OnBeforeUpdate(TestCaseExecutionEntity entity, ICommand command)
        {
            // A command without a Version leaves EF's original value as loaded.
            if (command is VersionedEntityCommand versionedCommand && versionedCommand.Version != null)
            {
                // Overwriting the original Version makes EF treat the caller's version as the
                // value the row is expected to hold when it builds the update.
                GetDbContext().Entry(entity).OriginalValues["Version"] = versionedCommand.Version;
            }

            return base.OnBeforeUpdate(entity, command);
        }

        private async Task<(TestCaseExecutionDto testCaseExecution, bool wasUpdated)> UpdateSafe(Guid jobKey, TestExecutionStatus targetStatus, VersionedEntityCommand command)
        {
            using IUnitOfWork uow = CreateTransactionUow();

            var entity = await GetQueryable().Where(tse => tse.JobKey == jobKey).SingleOrDefaultAsync(CancellationToken);

            // For example, an entity already in a final status with a non-final target is left
            // untouched and returned with false. A missing entity maps null and also returns
            // false.
            if (entity == null || (entity.Status.IsFinal() && !targetStatus.IsFinal()))
            {
                return (MapToDto(entity), wasUpdated: false);
            }

            // The caller's Version is saved so the finally block can restore it. The command is
            // changed below and must not come back altered.
            var commandOriginalVersion = command.Version;
            try
            {
                // With no version from the caller, the version just loaded is used, so the
                // concurrency check compares against this read.
                command.Version ??= entity.Version;
                var updatedEntity = await UpdateEntityAsync(command, entity.Id);
                // If UpdateEntityAsync throws, CompleteAsync is skipped and the transaction is not
                // committed.
                await uow.CompleteAsync(CancellationToken);

                return (MapToDto(updatedEntity), wasUpdated: true);
            }
            finally
            {
                // Restored even on failure, so a retry with the same command still carries the
                // caller's original Version, null included.
                command.Version = commandOriginalVersion;
            }
        }
    }
}
