/*
 * Stores and manages override results attached to test case logs, built on a generic entity
 * service that supplies the database context, queries, mapping and transactions. Create, update,
 * get and delete by override id hand off to base-class helpers and map the entity to a DTO. The
 * lookups and deletes keyed by test case log id query the entity set directly. The two deletes
 * first load the matching rows, then remove them inside a retried transaction, returning early
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.UnitOfWork;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork]
    public class OverrideTestResultService : BaseEntityWithIdService<TestManagementDbContext, TestCaseLogResultOverrideEntity, TestCaseLogResultOverrideDto>, IOverrideTestResultService
    {
        public OverrideTestResultService(
            IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<OverrideTestResultService> serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        {
        }

        public async Task<TestCaseLogResultOverrideDto> CreateAsync(CreateTestResultOverride createTestResultOverride)
        {
            var entity = await CreateEntityAsync(createTestResultOverride);
            return MapToDto(entity);
        }

        public async Task<TestCaseLogResultOverrideDto> UpdateAsync(UpdateTestResultOverride updateTestResultOverride)
        {
            // The key comes from the command itself, so the caller must set Id on the update
            // command before calling.
            var entity = await UpdateEntityAsync(updateTestResultOverride, updateTestResultOverride.Id);
            return MapToDto(entity);
        }

        public async Task<TestCaseLogResultOverrideDto> GetByIdAsync(Guid id)
        {
            TestCaseLogResultOverrideEntity entity = await FindEntityByIdAsync(id);

            return MapToDto(entity);
        }

        /// <summary>
        /// The command is passed to the base helper along with its Id, so both the record and its
        /// key reach the delete logic.
        /// </summary>
        public Task DeleteAsync(DeleteTestResultOverride deleteTestResultOverride)
            => DeleteEntityAsync(deleteTestResultOverride, deleteTestResultOverride.Id, true);

        /// <summary>
        /// Rows are loaded once, before the retry, so every attempt removes the same loaded
        /// instances rather than querying again. An empty id list or no matching rows returns
        /// without opening a transaction.
        /// </summary>
        public async Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds)
        {
            var testCaseLogResultOverrides = await GetQueryable()
                .Where(rl => testCaseLogIds.Contains(rl.TestCaseLogId))
                .ToArrayAsync();

            if (!testCaseLogResultOverrides.Any()) return;

            // Each attempt opens its own transaction unit of work and completes it only after
            // SaveChangesAsync returns. ShouldRetry decides whether a thrown exception leads to
            // another attempt.
            await Retry.IfThrowsAsync(async () =>
            {
                using var uow = CreateTransactionUow();

                var dbContext = GetDbContext();
                _logger.LogDebug("Bulk deleting test case log result overrides: {Ids}",
                    testCaseLogResultOverrides.Select(tsl => tsl.Id)
                );

                dbContext.RemoveRange(testCaseLogResultOverrides);
                await dbContext.SaveChangesAsync(CancellationToken);
                await uow.CompleteAsync(CancellationToken);
            }, _serviceUtilities.Logger, ShouldRetry);
        }

        /// <summary>
        /// With throwNotFound set to false, a missing row is not an error and null is passed on to
        /// MapToDto. If several overrides share the log id, only the first row the query returns is
        /// used.
        /// </summary>
        public async Task<TestCaseLogResultOverrideDto> GetByTestCaseLogIdAsync(Guid testCaseLogId, bool throwNotFound = true)
        {
            var entity = await GetQueryable().FirstOrDefaultAsync(c => c.TestCaseLogId == testCaseLogId, CancellationToken);
            if (entity == null && throwNotFound)
            {
                _logger.LogError("Entity {TestCaseLogResultOverrideEntityName} not found for key: {TestCaseLogId}", nameof(TestCaseLogResultOverrideEntity), testCaseLogId);
                throw new CustomNotFoundException(ErrorMessageNotFound,
                    new KeyValuePair<string, object>("id", testCaseLogId));
            }

            return MapToDto(entity);
        }

        /// <summary>
        /// Unlike the bulk variant, only the first matching row is removed, and a missing row is a
        /// silent no-op rather than a not-found error.
        /// </summary>
        public async Task DeleteByTestCaseLogIdAsync(Guid testCaseLogId)
        {
            var testCaseLogResultOverride = await GetQueryable().Where(tco => tco.TestCaseLogId == testCaseLogId)
                .FirstOrDefaultAsync(CancellationToken);
            if (testCaseLogResultOverride == null)
            {
                return;
            }

            await Retry.IfThrowsAsync(async () =>
            {
                using var uow = CreateTransactionUow();

                var dbContext = GetDbContext();
                _logger.LogDebug("Deleting test case log result overrides: {Id}", testCaseLogId);
                dbContext.Remove(testCaseLogResultOverride);
                await dbContext.SaveChangesAsync(CancellationToken);
                await uow.CompleteAsync(CancellationToken);
            }, _serviceUtilities.Logger, ShouldRetry);
        }
    }
}
