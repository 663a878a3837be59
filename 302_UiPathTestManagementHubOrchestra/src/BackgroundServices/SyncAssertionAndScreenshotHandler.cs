/*
 * Handles one scheduled background task that copies a single Orchestrator test assertion, with its
 * screenshot, into the stored test case log. It first checks that the matching Orchestrator
 * synchronization task still exists and that the target test case log has been synced. If either
 * check fails it stops the job, and in the second case it also deletes the sync task. On the
 * normal path it downloads the screenshot stream, uploads the assertion with that attachment and
 * deletes the sync task, all in one new transaction. Errors from the download or upload are logged
 * and rethrown to the scheduler.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    /// <summary>
    /// Payload carried by the scheduled task: which test case log receives the assertion, the
    /// folder keys needed to query Orchestrator, the assertion data itself and its ordinal, which
    /// names the screenshot file.
    /// </summary>
    public class SyncAssertionAndScreenshotArgs
    {
        public Guid TestCaseLogId { get; set; }
        public FolderKeysDto FolderKeys { get; set; }
        public TestCaseAssertionDto Assertion { get; set; }
        public int AssertionNumber { get; set; }
    }

    /// <summary>
    /// The attribute registers the handler with the scheduler under its own class name, which is
    /// the value HandlerName holds.
    /// </summary>
    [BackgroundTaskHandler(HandlerName)]
    public class SyncAssertionAndScreenshotHandler : IBackgroundTaskHandler<SyncAssertionAndScreenshotArgs, OrchestratorBackgroundTask>
    {
        private const string HandlerName = nameof(SyncAssertionAndScreenshotHandler);
        private readonly ILogger<SyncAssertionAndScreenshotHandler> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public SyncAssertionAndScreenshotHandler(ILogger<SyncAssertionAndScreenshotHandler> logger, IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
        }
        public async Task<BackgroundTaskResult> ExecuteAsync(SyncAssertionAndScreenshotArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            // Each run gets its own DI scope, so the unit of work and services are fresh per task
            // and are disposed when the method returns.
            using var scope = _serviceScopeFactory.CreateScope();
            var serviceProvider = scope.ServiceProvider;
            var uowProvider = serviceProvider.GetRequiredService<IUnitOfWorkProvider>();
            var orchestratorRestService = serviceProvider.GetRequiredService<IOrchestratorRestService>();
            var orSyncTaskService = serviceProvider.GetRequiredService<IOrchestratorSynchronizationTaskService>();
            var testCaseLogAssertionService = serviceProvider.GetRequiredService<IServiceProxy<ITestCaseLogAssertionService>>();
            var testCaseLogQueryService = scope.ServiceProvider.GetRequiredService<IServiceProxy<ITestCaseLogQueryService>>();

            // this will check if there is an OR task in the db that corresponds to the assertion
            var curTask = await orSyncTaskService.GetAsync(backgroundTask.Id);
            if (curTask == null)
            {
                // if not -> the or sync task has unfortunatelly already been deleted, so we have to stop the job
                _logger.LogInformation(
                    "TestCaseExecution sync: TestCaseLogId={TestCaseLogId}, OrchestratorSynchronizationTask not found. BgTaskId={BgTaskId}",
                    args.TestCaseLogId, backgroundTask.Id);

                // Throwing, rather than returning Ok, hands the missing-task case back to the
                // scheduler as a failure.
                throw new CustomNotFoundException("Orchestrator Synchronization Task does not exist");
            }


            // this will check if there is TestCase in the db
            var testCaseLog = await testCaseLogQueryService.Service.GetByIdAsync(args.TestCaseLogId, false);
            if (testCaseLog == null)
            {
                // if not -> the test case has not been synced so far. We have to stop the job

                _logger.LogInformation(
                    "TestCaseExecution sync: TestCaseLogId={TestCaseLogId}, TestCaseLogNotFound, Assertion Sync Cancelled: AssertionId={AssertionId}",
                    args.TestCaseLogId, args.Assertion.Id);

                // RequiresNew gives the deletion its own transaction, which is committed by
                // CompleteAsync below.
                using (var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew))
                {
                    // delete sync task so we don't end up in a sync loop
                    await orSyncTaskService.DeleteAsync(new DeleteOrchestratorSynchronizationTask
                        {
                            TaskId = backgroundTask.Id
                        });
                    await unitOfWork.CompleteAsync(ct);
                    return BackgroundTaskResult.Ok;
                }
            }

            try
            {
                _logger.LogInformation(
                    "TestCaseExecution sync: TestCaseLogId={TestCaseLogId}, Assertion Sync: AssertionId={AssertionId}",
                args.TestCaseLogId, args.Assertion.Id);

                // The content type is discarded, and a null content length becomes a file size of
                // 0 below.
                var (stream, _, contentLength) = await orchestratorRestService.GetAssertionScreenshotAsStreamByAssertionIdAsync(args.Assertion.Id, args.FolderKeys);

                using (var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew))
                {
                    // Timestamp comes from the assertion's creation time, and the file name
                    // follows its ordinal: AssertionNumber 3 gives Assertion_3.jpg.
                    // CorrelationId.Value requires the background task to carry a correlation id;
                    // a null one throws InvalidOperationException before any upload happens.
                    var createTestCaseLogAssertion = new CreateTestCaseLogAssertionWithAttachment
                    {
                        TestCaseLogId = args.TestCaseLogId,
                        Message = args.Assertion.Message,
                        Payload = args.Assertion.Payload,
                        Succeeded = args.Assertion.Succeeded,
                        Timestamp = args.Assertion.Created,
                        HasAttachment = args.Assertion.HasScreenshot,
                        FileName = AssertionScreenshotNameGenerator(args.AssertionNumber),
                        FileSize = contentLength ?? 0,
                        Stream = stream,
                        CorrelationId = backgroundTask.CorrelationId.Value
                    };

                    await testCaseLogAssertionService.Service.UploadAsync(createTestCaseLogAssertion, UiPath.TestManagementHub.Attachment.Abstractions.Enums.AttachmentSource.Orchestrator);

                    // The deletion commits only together with the upload, when CompleteAsync runs
                    // in this same unit of work.
                    await orSyncTaskService.DeleteAsync(new DeleteOrchestratorSynchronizationTask
                        {
                            TaskId = backgroundTask.Id
                        });
                    await unitOfWork.CompleteAsync(ct);

                    return BackgroundTaskResult.Ok;
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "Failed to fetch Test Case Execution Details from Orchestrator, TestCaseLogId={}, OrAssertionId={}",
                    args.TestCaseLogId,
                    args.Assertion.Id);

                // Rethrowing keeps the original stack and lets the scheduler treat the run as
                // failed; the log entry only adds the identifiers.
                throw;
            }
        }

        private static string AssertionScreenshotNameGenerator(int assertionNumber)
            => $"Assertion_{assertionNumber}.jpg";
    }
}
