/*
 * Part of TestExecutionService that creates test executions, deletes many of them in one call, and
 * queues background clean-up for one execution. The four CreateTestExecutionAsync overloads each
 * pass their request to CreateEntityAsync and map the saved entity to a DTO. BulkDeleteAsync
 * checks the request size against configuration, then deletes ids one at a time through
 * DeleteAsync, collecting failures instead of stopping. TriggerTestExecutionCleanUpAsync resolves
 * the task service from a new DI scope and tags the queued task with the current operation's
 * correlation id and tenant key.
 */
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Abstractions;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Platform.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.Extensions.DependencyInjection;


namespace UiPath.TestManagementHub.TestManagement.Services.Impl;
public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>, ITestExecutionService, ITestExecutionQueryService
{
    private async Task TriggerTestExecutionCleanUpAsync(Guid testExecutionId)
    {
        // The scope is disposed when this method returns, so the resolved task service is only
        // used for the single enqueue call below.
        using var scope = _serviceScopeFactory.CreateScope();
        var taskService = scope.ServiceProvider.GetRequiredService<IBackgroundTaskService<CoreBackgroundTask>>();

        var cleanUpArgs = new ObjectCleanUpArgs
        {
            ObjectType = UiPath.TestManagementHub.Common.Enums.ObjectType.TestExecution,
            ObjectId = testExecutionId
        };

        // The task allows up to 5 retries and a 600-second (ten-minute) timeout; correlation id
        // and tenant key are read from the operation context at the moment of enqueueing.
        await taskService.EnqueueAsync<CleanUpBackgroundTaskHandler>(
            cleanUpArgs,
            new BackgroundTaskOptions
            {
                CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                TenantId = _operationContextAccessor.OperationContext.TenantKey,
                MaxRetries = 5,
                Timeout = TimeSpan.FromSeconds(600),
            }
        );
    }

    /// <summary>
    /// The overloads differ only in request type, which selects the CreateEntityAsync overload that
    /// builds the entity.
    /// </summary>
    public async Task<TestExecutionDto> CreateTestExecutionAsync(
        CreateTestExecution createTestExecution)
    {
        var entity = await CreateEntityAsync(createTestExecution);
        return MapToDto(entity);
    }

    public async Task<TestExecutionDto> CreateTestExecutionAsync(
        CreateTestExecutionFromImport createTestExecutionFromImport)
    {
        var entity = await CreateEntityAsync(createTestExecutionFromImport);
        return MapToDto(entity);
    }

    public async Task<TestExecutionDto> CreateTestExecutionAsync(
        CreateTestExecutionFromProjectImport createTestExecution)
    {
        var entity = await CreateEntityAsync(createTestExecution);
        return MapToDto(entity);
    }

    public async Task<TestExecutionDto> CreateTestExecutionAsync(
        CreateTestExecutionFromStudio createTestExecutionFromStudio)
    {
        var entity = await CreateEntityAsync(createTestExecutionFromStudio);
        return MapToDto(entity);
    }

    public async Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload)
    {
        // The limit is checked before any deletion, so an oversized request deletes nothing; with
        // a limit of 100, a request of 101 ids throws a validation error.
        if (bulkReqPayload.Ids.Length > _applicationConfiguration.MaxObjectCountPerRequest)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, string.Format(ErrorCodes.Validation_BulkOperation_Max_TestExecution_Count, _applicationConfiguration.MaxObjectCountPerRequest));
        }

        var exceptions = new List<Exception>();
        // Ids are not de-duplicated, so each occurrence is attempted and counted separately.
        foreach (var id in bulkReqPayload.Ids)
        {
            try
            {
                // Each delete command gets the current operation context attached before it is
                // passed to DeleteAsync.
                var deleteTestExecution = new DeleteTestExecution
                {
                    Id = id,
                }.UseCommandContext(_operationContextAccessor);
                await DeleteAsync(deleteTestExecution);
            }
            catch (Exception ex)
            {
                // Catching here lets the remaining ids still be processed; deletions that already
                // succeeded are not undone.
                exceptions.Add(ex);
            }

        }
        if (exceptions.Count > 0)
        {
            _logger.LogError($"{nameof(DeleteTestExecution)}, Number of exceptions = {exceptions.Count}, exceptions:  {exceptions}");
        }

        // Passed is derived rather than counted: 10 ids with 3 failures give Failed 3 and Passed
        // 7.
        return new BulkDeleteResponseDto
        {
            Failed = exceptions.Count,
            Passed = bulkReqPayload.Ids.Length - exceptions.Count,
        };
    }
}
