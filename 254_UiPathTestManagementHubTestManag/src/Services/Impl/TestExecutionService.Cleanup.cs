/*
 * Applies import data to an existing test execution and returns the mapped result, and schedules a
 * background clean-up of a test execution. The update goes through UpdateEntityAsync and then
 * MapToDto; the clean-up opens a fresh DI scope, resolves the background task service and enqueues
 * a clean-up handler with the current operation's correlation and tenant keys.
 */
namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    using Abstractions.DTOs;
    using Abstractions.ServiceInterfaces;
    using Common.Services;
    using Persistence;
    using Domain;
    using WebApiCommon.Service;
    using System;
    using System.Threading.Tasks;
    using AutoMapper;
    using Common.Messaging;
    using AutoMapper.QueryableExtensions;
    using UiPath.TestManagementHub.Common.Enums;
    using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
    using Microsoft.Extensions.DependencyInjection;
    using UiPath.Scheduler.Core.BackgroundTasks;
    using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
    using UiPath.TestManagementHub.TestManagement.BackgroundTasks;

    public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>, ITestExecutionService, ITestExecutionQueryService
    {


        public async Task<TestExecutionDto> UpdateTestExecutionFromImportAsync(UpdateTestExecutionFromImport updateTestExecutionFromImport)
        {
            // The entity is looked up by the import object's own Id, so the same object supplies
            // both the new values and the key.
            var updatedEntity = await UpdateEntityAsync(updateTestExecutionFromImport, updateTestExecutionFromImport.Id);

            return MapToDto(updatedEntity);
        }

        public async Task EnqueueCleanupAsync(Guid testExecutionId)
        {
            // The scope is disposed when the method returns, after the enqueue has been awaited.
            using var serviceScope = _serviceScopeFactory.CreateScope();

            var taskService = serviceScope.ServiceProvider.GetRequiredService<IBackgroundTaskService<CoreBackgroundTask>>();
            // Options allow up to 5 retries and a 600-second timeout per task.
            await taskService.EnqueueAsync<CleanUpBackgroundTaskHandler>(
            new ObjectCleanUpArgs { ObjectType = ObjectType.TestExecution, ObjectId = testExecutionId },
            new()
            {
                CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                TenantId = _operationContextAccessor.OperationContext.TenantKey,
                MaxRetries = 5,
                Timeout = TimeSpan.FromSeconds(600)
            });
        }
    }
}
