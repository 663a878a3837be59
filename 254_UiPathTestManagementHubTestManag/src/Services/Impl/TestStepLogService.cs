/*
 * Reads, creates, updates and deletes test step log records, using the shared database context
 * from the base service. Batch create and batch update turn off the context's automatic change
 * detection while they work and turn it back on in a finally block. The project lookup walks from
 * step log to test case log to test case, getting the other services from new DI scopes. Bulk
 * delete removes the logs' attachments first, then removes the rows inside a transactional unit of
 * work that Retry.IfThrowsAsync runs again when ShouldRetry allows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public class TestStepLogService(
    IDbContextProvider<TestManagementDbContext> dbContextProvider,
    IServiceUtilities<TestStepLogService> serviceUtilities,
    IServiceScopeFactory serviceScopeFactory)
    : BaseEntityWithIdService<TestManagementDbContext, TestStepLogEntity, TestStepLogDto>(
        dbContextProvider,
        serviceUtilities), ITestStepLogService
{
    private readonly IServiceScopeFactory _serviceScopeFactory = serviceScopeFactory;
    /// <summary>
    /// If the step log id does not exist, GetByIdAsync throws CustomNotFoundException before the
    /// other services are called.
    /// </summary>
    public async Task<Guid> GetProjectIdAsync(Guid testStepLogId)
    {
        var testStepLogDto = await GetByIdAsync(testStepLogId);

        var testCaseLogDto = await _serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<Abstractions.ServiceInterfaces.ITestCaseLogService>().GetByIdAsync(testStepLogDto.TestCaseLogId, true);

        var testCaseDto = await _serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<ITestCaseService>().GetByIdAsync(testCaseLogDto.TestCaseId);

        return testCaseDto.ProjectId;
    }

    public async Task<TestStepLogDto> CreateAsync(CreateTestStepLog create)
    {
        var entity = await CreateEntityAsync(create);
        return MapToDto(entity);
    }

    /// <summary>
    /// Empty input adds nothing, and an empty sequence comes back.
    /// </summary>
    public async Task<IEnumerable<TestStepLogDto>> CreateAsync(IEnumerable<CreateTestStepLog> createTestStepLogs)
    {
        var dbContext = GetDbContext();
        var entities = new List<TestStepLogEntity>();
        try
        {
            // With automatic detection off, EF does not rescan tracked entities on each add. The
            // finally block turns it back on even if SaveChangesAsync throws.
            dbContext.ChangeTracker.AutoDetectChangesEnabled = false;

            foreach (var testStepLog in createTestStepLogs)
            {
                entities.Add(_mapper.Map<TestStepLogEntity>(testStepLog));
            }

            dbContext.TestStepLogs.AddRange(entities);
            await dbContext.SaveChangesAsync(CancellationToken);
        }
        finally
        {
            dbContext.ChangeTracker.AutoDetectChangesEnabled = true;
        }

        return _mapper.Map<IEnumerable<TestStepLogDto>>(entities);
    }

    public async Task<TestStepLogDto> UpdateAsync(UpdateTestStepLog update)
    {
        var testStepLog = await GetByIdAsync(update.Id);
        // The first read throws not-found before any write. The result is read again after the
        // update, so the caller gets the stored state.
        var entity = await UpdateEntityAsync(update, testStepLog.Id, true);
        return await GetByIdAsync(entity.Id);
    }

    public async Task<IEnumerable<TestStepLogDto>> UpdateAsync(IEnumerable<UpdateTestStepLog> updateTestStepLogs)
    {
        var dbContext = GetDbContext();

        // ToDictionary throws ArgumentException on duplicate ids, so a repeated id fails before
        // any entity is touched.
        var map = updateTestStepLogs.ToDictionary(log => log.Id);
        var set = updateTestStepLogs.Select(log => log.Id).ToHashSet();

        // This is a deferred query and runs only when it is enumerated below. Ids with no stored
        // row are skipped without an error, because only rows that exist come back.
        var entities = dbContext.TestStepLogs.Where(log => set.Contains(log.Id));

        try
        {
            dbContext.ChangeTracker.AutoDetectChangesEnabled = false;

            entities.ForEach(entity =>
            {
                // This lookup always succeeds, because the query is filtered to ids taken from the
                // same input.
                var update = map[entity.Id];
                // Only these four fields are copied; every other column keeps its stored value.
                entity.Result = update.Result;
                entity.Comment = update.Comment;
                entity.HasAttachment = update.HasAttachment;
                entity.HasError = update.HasError;
            });

            dbContext.TestStepLogs.AttachRange(entities);
            // Automatic detection is off, so this explicit call is what lets SaveChangesAsync see
            // the property edits made above.
            dbContext.ChangeTracker.DetectChanges();
            await dbContext.SaveChangesAsync(CancellationToken);
        }
        finally
        {
            dbContext.ChangeTracker.AutoDetectChangesEnabled = true;
        }

        return _mapper.Map<IEnumerable<TestStepLogDto>>(entities);
    }

    public async Task<TestStepLogDto> GetByIdAsync(Guid id)
    {
        var entity = await GetQueryable().FirstOrDefaultAsync(c => c.Id == id, CancellationToken);

        if (entity == null)
        {
            _logger.LogInformation("{entity} not found for key: {id}.", nameof(TestStepLogEntity), id);
            // A missing id raises CustomNotFoundException instead of returning null.
            throw new CustomNotFoundException(ErrorMessageNotFound, new KeyValuePair<string, object>("id", id));
        }

        return MapToDto(entity);
    }

    public async Task<IEnumerable<TestStepLogDto>> GetByTestCaseLogId(Guid testCaseLogId)
    {
        var mapper = _mapper;

        // Returns the steps in OrderNo order, or an empty sequence when the test case log has
        // none.
        var testStepLogs = await GetQueryable()
            .Where(tsl => tsl.TestCaseLogId == testCaseLogId)
            .OrderBy(tsl => tsl.OrderNo)
            .ToListAsync(CancellationToken);

        return mapper.Map<IEnumerable<TestStepLogDto>>(testStepLogs);
    }

    public async Task<IEnumerable<TestStepLogDto>> GetByTestCaseLogId(Guid testCaseLogId, bool hasAttachment)
    {
        var mapper = _mapper;

        var testStepLogs = await GetQueryable()
            .Where(tsl => tsl.TestCaseLogId == testCaseLogId && tsl.HasAttachment == hasAttachment)
            .OrderBy(tsl => tsl.OrderNo)
            .ToListAsync(CancellationToken);

        return mapper.Map<IEnumerable<TestStepLogDto>>(testStepLogs);
    }

    public async Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds)
    {
        var dbContext = GetDbContext();
        var testStepLogs = await GetQueryable()
            .Where(rl => testCaseLogIds.Contains(rl.TestCaseLogId))
            .ToArrayAsync();

        // With no matching rows, neither the attachment service nor the transaction is used.
        if (!testStepLogs.Any())
        {
            return;
        }

        // This is lazy. It filters the array already loaded above, so only logs marked
        // HasAttachment are sent to the attachment service.
        var testStepLogIds = testStepLogs.Where(tsl => tsl.HasAttachment).Select(x => x.Id);
        // Attachments are deleted once, before the retried block, so a retry of the row deletion
        // does not repeat this call.
        await DeleteTestStepLogAttachments(testStepLogIds);

        await Retry.IfThrowsAsync(async () =>
            {
                // Each attempt opens its own transactional unit of work. The removal is committed
                // only when CompleteAsync is reached.
                using var uow = CreateTransactionUow();
                _logger.LogDebug("Bulk deleting test step logs: {Ids}", testStepLogs.Select(tsl => tsl.Id));
                dbContext.RemoveRange(testStepLogs);
                await dbContext.SaveChangesAsync(CancellationToken);
                await uow.CompleteAsync(CancellationToken);
            },
            _serviceUtilities.Logger,
            ShouldRetry);
    }

    private async Task DeleteTestStepLogAttachments(IEnumerable<Guid> testStepLogIds)
    {
        // The attachment service is resolved from a new scope, not from the current one.
        var attachmentService = _serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<IAttachmentService>();
        await attachmentService.BulkDeleteByObjectIdsAsync(testStepLogIds);
    }
}
