/*
 * Downloads one test case execution attachment from Orchestrator and stores it against a test case
 * log, as the background task handler named FetchTestCaseExecutionAttachment. Each run needs a
 * synchronization task record keyed by the background task id; if it is missing, the handler
 * throws. If the test case log no longer exists, the record is deleted and Ok is returned without
 * downloading anything. Otherwise the attachment is streamed and created with source Orchestrator,
 * and the record is deleted, all in one new unit of work. Failures are logged and rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices;

[BackgroundTaskHandler(HandlerName)]
public class FetchTestCaseExecutionAttachmentHandler :
    IBackgroundTaskHandler<FetchTestCaseExecutionAttachmentArgs, OrchestratorBackgroundTask>
{
    private const string HandlerName = "FetchTestCaseExecutionAttachment";

    private readonly ILogger<FetchTestCaseExecutionAttachmentHandler> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public FetchTestCaseExecutionAttachmentHandler(ILogger<FetchTestCaseExecutionAttachmentHandler> logger,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(FetchTestCaseExecutionAttachmentArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        // Each execution gets a fresh scope; all services below share it and are disposed on
        // return.
        using var scope = _serviceScopeFactory.CreateScope();
        var serviceProvider = scope.ServiceProvider;
        var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
        var orchestratorRestService = serviceProvider.GetRequiredService<IOrchestratorRestService>();
        var orSyncTaskService = serviceProvider.GetRequiredService<IOrchestratorSynchronizationTaskService>();
        var testCaseLogAttachmentFacade = scope.ServiceProvider.GetRequiredService<IServiceProxy<ITestCaseLogAttachmentFacade>>();
        var testCaseLogQueryService = scope.ServiceProvider.GetRequiredService<IServiceProxy<ITestCaseLogQueryService>>();

        // The pending sync record is looked up by the background task's id.
        var curTask = await orSyncTaskService.GetAsync(backgroundTask.Id);
        if (curTask is null)
        {
            _logger.LogInformation(
                "TestCaseExecution sync: TestCaseLogId={TestCaseLogId}, OrchestratorSynchronizationTask not found. BgTaskId={BgTaskId}",
                args.TestCaseLogId, backgroundTask.Id
            );
            // Throwing instead of returning a result leaves the outcome to the background task
            // framework.
            throw new CustomNotFoundException("Orchestrator Synchronization Task does not exist");
        }

        var testCaseLog = await testCaseLogQueryService.Service.GetByIdAsync(args.TestCaseLogId);
        if (testCaseLog is null)
        {
            _logger.LogInformation(
                "TestCaseExecution sync: TestCaseLogId={TestCaseLogId}, TestCaseLogNotFound, Attachment Sync Cancelled: AttachmentId={AttachmentId}",
                args.TestCaseLogId, args.AttachmentId
            );

            // RequiresNew gives the deletion its own transaction, so the task record is removed
            // even though nothing is imported.
            using (var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew))
            {
                await orSyncTaskService.DeleteAsync(new()
                {
                    TaskId = backgroundTask.Id
                });
                await unitOfWork.CompleteAsync(ct);
                return BackgroundTaskResult.Ok;
            }
        }

        try
        {
            _logger.LogInformation("TestCaseExecution sync: TestCaseLogId={TestCaseLogId}, Attachment Sync: AttachmentId={AttachmentId}",
                args.TestCaseLogId, args.AttachmentId
            );

            // The download runs before the unit of work opens. If contentLength is null, FileSize
            // is recorded as 0.
            var (stream, contentType, contentLength) = await orchestratorRestService
                .GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(args.AttachmentId, args.FolderKeys);

            using (var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew))
            {
                // Attachment creation and task deletion are committed together by CompleteAsync;
                // if either throws, neither is committed and the task record stays.
                await testCaseLogAttachmentFacade.Service.CreateAsync(new CreateTestCaseLogAttachment()
                {
                    CorrelationId = backgroundTask.CorrelationId!.Value,
                    TestCaseLogId = args.TestCaseLogId,
                    Stream = stream,
                    FileName = args.FileName,
                    Tags = args.Tags,
                    Created = args.CreationTime,
                    FileSize = contentLength ?? 0,
                }, source: AttachmentSource.Orchestrator);

                await orSyncTaskService.DeleteAsync(new()
                {
                    TaskId = backgroundTask.Id
                });

                await unitOfWork.CompleteAsync(ct);
                return BackgroundTaskResult.Ok;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e,
                "Failed fetching TestCaseExecution Attachment, TestCaseLogId={}, AttachmentId={}",
                args.TestCaseLogId, args.AttachmentId);
            // Rethrown after logging, so the failure reaches the background task framework instead
            // of being reported as Ok.
            throw;
        }
    }
}
