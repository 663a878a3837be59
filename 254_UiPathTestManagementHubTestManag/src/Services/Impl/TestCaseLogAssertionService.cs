/*
 * Stores, reads and deletes assertion records that belong to test case logs, and keeps their
 * optional attachments in step through an attachment service reached by a proxy. Reads filter by
 * one or several log ids and map the entities to DTOs. Bulk creation checks the request size,
 * drops entries that fail per-item validation, stamps the rest with the request's log and
 * correlation ids, and saves them with a single SaveChanges between before and after hooks. Upload
 * fixes the assertion id first, so the attachment can be stored against it before the row is
 * written. Bulk delete removes the attachments first, then the rows, inside a retried transaction.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Validators;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// Inherits query, mapping, entity-creation and transaction helpers from the generic base, which is
/// bound here to the assertion entity and DTO.
/// </summary>
[UnitOfWork]
public class TestCaseLogAssertionService
    : BaseEntityWithIdService<TestManagementDbContext, TestCaseLogAssertionEntity, TestCaseLogAssertionDto>,
        ITestCaseLogAssertionService
{
    /// <summary>
    /// Only MaxAssertionCountPerRequest is read from this configuration.
    /// </summary>
    private readonly ApplicationConfiguration _applicationConfiguration;
    /// <summary>
    /// Used to upload one assertion's attachment and to bulk delete attachments by assertion id.
    /// </summary>
    private readonly IServiceProxy<Attachment.Abstractions.Services.IAssertionAttachmentService> _assertionAttachmentServiceProxy;

    public TestCaseLogAssertionService(
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<TestCaseLogAssertionService> serviceUtilities,
        IOptions<ApplicationConfiguration> applicationConfiguration,
        IServiceProxy<Attachment.Abstractions.Services.IAssertionAttachmentService> assertionAttachmentServiceProxy)
        : base(dbContextProvider, serviceUtilities)
    {
        if (applicationConfiguration == null) throw new ArgumentNullException(nameof(applicationConfiguration));

        _applicationConfiguration = applicationConfiguration.Value;
        _assertionAttachmentServiceProxy = assertionAttachmentServiceProxy;
    }

    public async Task<IEnumerable<TestCaseLogAssertionDto>> GetAllAsync(Guid testCaseLogId)
    {
        // Ordering by Timestamp returns the log's assertions in chronological order; a log with
        // none yields an empty list.
        var assertions = await GetQueryable()
            .Where(assertion => assertion.TestCaseLogId == testCaseLogId)
            .OrderBy(assertion => assertion.Timestamp)
            .ToListAsync(CancellationToken);

        return _mapper.Map<IEnumerable<TestCaseLogAssertionDto>>(assertions);
    }

    public Task<TestCaseLogAssertionDto> GetByIdAsync(Guid testCaseLogAssertionId)
        => GetEntityAsDtoByIdAsync(testCaseLogAssertionId);


    /// <summary>
    /// An oversized request throws before anything is written; if every entry fails validation, no
    /// transaction is opened and nothing happens.
    /// </summary>
    public async Task BulkCreateAsync(CreateTestCaseLogAssertions command)
    {
        var assertions = ValidateCommand(command);
        if (!assertions.Any())
        {
            return;
        }

        using var uow = CreateTransactionUow();
        // CompleteAsync is reached only when creation finishes without throwing.
        await CreateAllAsync(assertions);
        await uow.CompleteAsync(CancellationToken);
    }

    public async Task<TestCaseLogAssertionDto> UploadAsync(CreateTestCaseLogAssertionWithAttachment command, AttachmentSource source)
    {
        using var uow = CreateTransactionUow();

        // The id is generated up front so the attachment can carry AssertionId before the entity
        // exists, and the same value becomes the entity's Id.
        Guid assertionId = Guid.NewGuid();
        if (command.Stream is not null)
        {
            var attachment = _mapper.Map<CreateAssertionAttachment>(command);
            attachment.AssertionId = assertionId;

            await _assertionAttachmentServiceProxy.Service.UploadAsync(attachment, source);
            // The flag is set only when a stream was sent; otherwise the command's own
            // HasAttachment value is kept.
            command.HasAttachment = true;
        }

        command.Id = assertionId;
        var assertion = await CreateEntityAsync(command);
        await uow.CompleteAsync(CancellationToken);

        return MapToDto(assertion);
    }

    private async Task CreateAllAsync(IEnumerable<CreateTestCaseLogAssertion> bulkCreate)
    {
        // ToList materializes the pairs once, because the internal method enumerates them several
        // times; a lazy Select would build fresh entities on each pass, so the hooks and AddRange
        // would not share the same instances.
        var commandAndEntityList = bulkCreate.Select(command =>
        {
            var assertion = _mapper.Map(command, new TestCaseLogAssertionEntity());
            // The tenant id is stamped only on entities that implement ITenantAware.
            if (assertion is Common.Domain.ITenantAware)
            {
                assertion.WithTenantId(_operationContextAccessor);
            }

            return (command, assertion);
        }).ToList();

        await CreateAllAsyncInternal(commandAndEntityList);
    }

    private async Task CreateAllAsyncInternal(IEnumerable<(CreateTestCaseLogAssertion command, TestCaseLogAssertionEntity entity)> commandAndEntityList)
    {
        // All before-hooks run concurrently and must finish before any entity is added;
        // after-hooks run only once SaveChanges has succeeded.
        await Task.WhenAll(commandAndEntityList.Select(elem => OnBeforeCreate(elem.entity, elem.command)));

        var dbContext = GetDbContext();
        _logger.LogDebug("Creating entities {ObjectLabelEntity} from {CommandAndEntityList}", nameof(TestCaseLogAssertionEntity), commandAndEntityList);
        dbContext.Set<TestCaseLogAssertionEntity>().AddRange(commandAndEntityList.Select(elem => elem.entity));
        // The whole batch is written with one SaveChanges call.
        await dbContext.SaveChangesAsync(CancellationToken);

        await Task.WhenAll(commandAndEntityList.Select(elem => OnAfterCreate(elem.entity, elem.command)));
    }

    /// <summary>
    /// Mutates the accepted command items by copying the request's log and correlation ids onto
    /// them; for example, three entries with one invalid return two.
    /// </summary>
    private IList<CreateTestCaseLogAssertion> ValidateCommand(CreateTestCaseLogAssertions command)
    {
        ValidateAssertions(command);
        var assertions = new List<CreateTestCaseLogAssertion>();
        var createTestCaseLogAssertionValidator = new CreateTestCaseLogAssertionValidator();

        foreach (var assertion in command.Assertions)
        {
            var validationResult = createTestCaseLogAssertionValidator.Validate(assertion);
            if (validationResult.IsValid)
            {
                assertion.TestCaseLogId = command.TestCaseLogId;
                assertion.CorrelationId = command.CorrelationId;

                assertions.Add(assertion);
            }
        }

        return assertions;
    }

    private void ValidateAssertions(CreateTestCaseLogAssertions command)
    {
        // The check is strictly greater-than, so a request with exactly the maximum count passes;
        // with a maximum of 100, a request of 101 entries throws even if some of them are invalid.
        if (command.Assertions.Count() > _applicationConfiguration.MaxAssertionCountPerRequest)
        {
            throw new CustomInvalidOperationException(
                UiPath.TestManagementHub.Common.Exceptions.ApplicationErrorCode.MaxAssertionCountReached,
                string.Format(
                    ErrorCodes.Validation_Studio_BulkOperation_Max_Assertion_Count,
                    _applicationConfiguration.MaxAssertionCountPerRequest));
        }
    }

    public async Task<IEnumerable<TestCaseLogAssertionDto>> GetByTestCaseLogIds(
        IEnumerable<Guid> testCaseLogIds)
    {
        var mapper = _mapper;
        // Returns assertions from every listed log, in no set order; an empty id list gives an
        // empty result.
        var assertions = await GetQueryable()
            .Where(tcla => testCaseLogIds.Contains(tcla.TestCaseLogId))
            .ToListAsync(CancellationToken);

        return mapper.Map<IEnumerable<TestCaseLogAssertionDto>>(assertions);
    }

    public async Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds)
    {
        var assertions = await GetQueryable()
            .Where(rl => testCaseLogIds.Contains(rl.TestCaseLogId))
            .ToArrayAsync();

        // When nothing matches, neither the attachment service nor the database is called.
        if (!assertions.Any())
        {
            return;
        }

        // Delete attachments
        var assertionIds = assertions.Where(a => a.HasAttachment).Select(a => a.Id);
        // Attachments are deleted before the rows and outside the retry, so only the database
        // removal is repeated on failure.
        await DeleteAssertionAttachments(assertionIds);

        // Delete assertions
        await Retry.IfThrowsAsync(async () =>
        {
            // Each attempt opens its own unit of work, so a retry starts a new transaction;
            // ShouldRetry decides which failures are retried.
            using var uow = CreateTransactionUow();
            _logger.LogDebug("Bulk deleting test case log assertions: {Ids}", assertions.Select(astn => astn.Id));

            var dbContext = GetDbContext();
            dbContext.RemoveRange(assertions);

            await dbContext.SaveChangesAsync(CancellationToken);
            await uow.CompleteAsync(CancellationToken);
        }, _serviceUtilities.Logger, ShouldRetry);
    }

    private async Task DeleteAssertionAttachments(IEnumerable<Guid> assertionIds)
    {
        // Assertion ids are passed as the object ids whose attachments are removed.
        await _assertionAttachmentServiceProxy.Service.BulkDeleteByObjectIdsAsync(assertionIds);
    }
}
