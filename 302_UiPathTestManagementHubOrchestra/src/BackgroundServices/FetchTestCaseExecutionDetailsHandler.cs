/*
 * Synchronizes one test case execution from Orchestrator into the test management data as a
 * rescheduled background task. On its first run, while the synchronization record is NEW, it
 * fetches the execution with its test case definition, assertions and attachments. If no matching
 * test case log exists, it deletes the record and ends. Otherwise it updates the execution status,
 * starts SAP change impact analysis, bulk-creates assertions without screenshots, and enqueues
 * child tasks for screenshot assertions and attachments, each with a child synchronization record.
 * It then marks the record IN_PROGRESS and repeats every 5 seconds until no active children
 * remain, when it marks the sync complete.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices;

/// <summary>
/// Task payload. TestCaseExecutionId is the long Orchestrator id used for the REST fetch. JobKey
/// identifies the execution when marking sync complete. FolderKeys is passed both to the REST call
/// and to every child task.
/// </summary>
public class FetchTestCaseExecutionDetailsArgs
{
    public Guid TestCaseId { get; set; }
    public Guid TestExecutionId { get; set; }
    public Guid TestSetExecutionId { get; set; }
    public long TestCaseExecutionId { get; set; }
    public Guid JobKey { get; set; }
    public Guid ProjectId { get; set; }
    public FolderKeysDto FolderKeys { get; set; }
}

[BackgroundTaskHandler(HandlerName)]
public class FetchTestCaseExecutionDetailsHandler
    : IBackgroundTaskHandler<FetchTestCaseExecutionDetailsArgs, OrchestratorBackgroundTask>
{
    /// <summary>
    /// Registration name given to the BackgroundTaskHandler attribute above the class.
    /// </summary>
    private const string HandlerName = "FetchTestCaseExecutionDetails";
    private readonly ILogger<FetchTestCaseExecutionDetailsHandler> _logger;
    /// <summary>
    /// Used to open a new scope on each run, so scoped services such as the unit of work provider
    /// are resolved once per execution.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Enqueues the child screenshot-assertion and attachment tasks.
    /// </summary>
    private readonly IBackgroundTaskService<OrchestratorBackgroundTask> _taskService;
    private readonly IMapper _mapper;
    /// <summary>
    /// Supplies MaxAssertionCountPerRequest, the batch size for bulk assertion creation.
    /// </summary>
    private readonly ApplicationConfiguration _applicationConfiguration;

    public FetchTestCaseExecutionDetailsHandler(
        ILogger<FetchTestCaseExecutionDetailsHandler> logger,
        IMapper mapper,
        IServiceScopeFactory serviceScopeFactory,
        IBackgroundTaskService<OrchestratorBackgroundTask> taskService,
        IOptions<ApplicationConfiguration> applicationConfiguration)
    {
        _logger = logger;
        _mapper = mapper;
        _serviceScopeFactory = serviceScopeFactory;
        _taskService = taskService;
        _applicationConfiguration = applicationConfiguration.Value;
    }

    /// <summary>
    /// Returns Ok when the sync is finished or there is nothing to sync, and Continue to run again
    /// in 5 seconds while children are pending. It returns a non-retried failure once the task is
    /// older than 72 hours, and throws CustomNotFoundException when its synchronization record is
    /// missing.
    /// </summary>
    public async Task<BackgroundTaskResult> ExecuteAsync(FetchTestCaseExecutionDetailsArgs args,
        OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        // Age is measured from the task's CreationTime, not its last run, so the reschedule loop
        // is capped overall. For example, a task created 73 hours ago gives 73 > 72 and fails with
        // shouldRetry false. This path does not touch the synchronization record.
        var taskStartedTotalHours = DateTime.UtcNow.Subtract(backgroundTask.CreationTime).TotalHours;
        if (taskStartedTotalHours > 72d)
        {
            return BackgroundTaskResult.Failed(
                new Exception(
                    "Task canceled, since it exceeded the timeout of 72 hours"),
                shouldRetry: false);
        }
        
        // Every service resolved below shares this scope, which is disposed when the method
        // returns.
        using var scope = _serviceScopeFactory.CreateScope();

        var serviceProvider = scope.ServiceProvider;
        var testCaseExecutionFacade = serviceProvider.GetRequiredService<ITestCaseExecutionFacade>();
        var orSyncTaskService = serviceProvider.GetRequiredService<IOrchestratorSynchronizationTaskService>();
        var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
        var testCaseLogQueryService = scope.ServiceProvider.GetRequiredService<IServiceProxy<ITestCaseLogQueryService>>();
        var testCaseLogService = scope.ServiceProvider.GetRequiredService<ITestCaseLogService>();
        var testCaseExecutionService = scope.ServiceProvider.GetRequiredService<ITestCaseExecutionService>();
        // The synchronization record is keyed by the background task id, the same id that child
        // records use as ParentTaskId.
        var tceDetailsTask = await orSyncTaskService.GetAsync(backgroundTask.Id);
        if (tceDetailsTask == null)
        {
            _logger.LogInformation(
                "TestCaseExecution sync: TestCaseExecutionId={TestCaseExecutionId}, OrchestratorSynchronizationTask not found. BgTaskId={BgTaskId}",
                args.TestCaseExecutionId, backgroundTask.Id);
            throw new CustomNotFoundException("Orchestrator Synchronization Task does not exist");
        }

        // NEW marks the first pass. Any other status is treated as waiting for child tasks.
        if (tceDetailsTask.Status == OrchestratorSynchronizationTaskStatus.NEW)
        {
            _logger.LogInformation(
                "TestCaseExecution sync: TestCaseExecutionId={TestCaseExecutionId}",
                args.TestCaseExecutionId);

            // Fetched before the unit of work opens. A failed fetch is rethrown by
            // GetOrTestCaseExecutionAsync, so nothing is written on that run.
            var orchestratorTestCaseExecutionFromApi = await GetOrTestCaseExecutionAsync(serviceProvider, args);
            
            // Writes made through the services below are finished together by CompleteAsync at the
            // end of this block. An exception before that leaves the unit of work uncompleted.
            using (var unitOfWork = uowProvider.Create(TransactionOption.Required))
            {
                // Check if TestCaseLog exist
                var testCaseLog = await testCaseLogQueryService.Service.GetTestCaseLogByAllIds(args.TestCaseId,
                    args.TestExecutionId, orchestratorTestCaseExecutionFromApi.DataVariationIdentifier);
                // The log lookup uses the data variation identifier from Orchestrator, so each
                // variation of a test case maps to its own log.
                if (testCaseLog == null)
                {
                    // InMemory automation, delete OrchestratorSynchronizationTask since there is no TestCaseLog
                    await orSyncTaskService.DeleteAsync(new DeleteOrchestratorSynchronizationTask
                    {
                        TaskId = backgroundTask.Id
                    });
                    await unitOfWork.CompleteAsync(ct);
                    
                    // Ends the task without rescheduling.
                    return BackgroundTaskResult.Ok;
                }
                
                // Runtime/console automations -> Update tcl & tce, trigger sync assertions trigger sync tcl attachments
                var updateTestCaseExecutionStatus = new UpdateTestCaseExecutionStatus
                {
                    CorrelationId = orchestratorTestCaseExecutionFromApi.JobKey,
                    TestCaseExecutionId = args.TestCaseExecutionId,
                    Status = orchestratorTestCaseExecutionFromApi.Status,
                    StartTime = orchestratorTestCaseExecutionFromApi.StartTime,
                    EndTime = orchestratorTestCaseExecutionFromApi.EndTime,
                    Info = orchestratorTestCaseExecutionFromApi.Info,
                    JobKey = orchestratorTestCaseExecutionFromApi.JobKey,
                    UniqueId = orchestratorTestCaseExecutionFromApi.TestCase.Definition.UniqueId,
                    ExecutionOrder = orchestratorTestCaseExecutionFromApi.ExecutionOrder
                };
                // The full Orchestrator DTO is passed alongside the status command.
                await testCaseExecutionFacade.UpdateTestCaseExecutionStatusAsync(updateTestCaseExecutionStatus,
                    args.TestCaseId, args.TestExecutionId, orchestratorTestCaseExecutionFromApi);
              
                // Trigger SAP impact analysis for runtime/console automations
                var changeImpactPayloadFinder = serviceProvider.GetRequiredService<IChangeImpactPayloadFinderService>();
                // Runs only on the path where a test case log exists.
                await changeImpactPayloadFinder.StartSapChangeImpactAnalysisAsync(args.ProjectId, args.TestCaseId,
                    args.TestSetExecutionId, args.TestCaseExecutionId);
                
                // Assertions are handled before attachments. Both add child records whose
                // ParentTaskId is this task's id, which GetActiveChildrenCount counts on later
                // runs.
                await TriggerSyncAssertions(args, backgroundTask, orchestratorTestCaseExecutionFromApi, testCaseLog,
                    orSyncTaskService, scope, ct);

                await TriggerSyncTestCaseExecutionAttachments(args, backgroundTask, orchestratorTestCaseExecutionFromApi, testCaseLog,
                    orSyncTaskService, ct);

                // Moving to IN_PROGRESS sends every later run to the child-polling branch instead
                // of repeating the fetch.
                await orSyncTaskService.UpdateAsync(new UpdateOrchestratorSynchronizationTask
                {
                    TaskId = backgroundTask.Id,
                    Status = OrchestratorSynchronizationTaskStatus.IN_PROGRESS,
                    LastUpdated = DateTime.Now
                });

                await unitOfWork.CompleteAsync(ct);
            }
        }
        else
        {
            // Counts child records whose parent is this task.
            var activeChildCount = await orSyncTaskService.GetActiveChildrenCount(backgroundTask.Id);
            
            _logger.LogInformation(
                "TestCaseExecution sync: TestCaseExecutionId={TestCaseExecutionId}, activeChildCount={}",
                args.TestCaseExecutionId, activeChildCount);
            
            // Zero also covers a first pass that created no children, for example when every
            // assertion lacked a screenshot and there were no attachments. The sync then completes
            // on the next run, about 5 seconds later.
            if (activeChildCount == 0)
            {
                using (var unitOfWork = uowProvider.Create(TransactionOption.Required))
                {
                    await orSyncTaskService.DeleteAsync(new DeleteOrchestratorSynchronizationTask
                    {
                        TaskId = backgroundTask.Id
                    });
                    
                    // Update testcaseexecution
                    var testCaseExecutionDto = await testCaseExecutionService.MarkSynchronizationCompleteAsync(args.JobKey);
                    
                    // Update testcaselog
                    var updateTestCaseLog = new MarkTestCaseLogAsSyncCompleted
                    {
                        TestCaseId = args.TestCaseId,
                        TestExecutionId = args.TestExecutionId,
                        VariationId = testCaseExecutionDto?.DataVariationIdentifier
                    };
                    // VariationId is null when MarkSynchronizationCompleteAsync returns null,
                    // because of the ?. above.
                    await testCaseLogService.MarkSyncCompleteAsync(updateTestCaseLog);
                    
                    await unitOfWork.CompleteAsync(ct);
                    return BackgroundTaskResult.Ok;
                }
            }
        }

        // Reached after a completed first pass, or while children are still active.
        var nextScheduleTime = NextSchedule();
        return BackgroundTaskResult.Continue(nextScheduleTime);
    }

    /// <summary>
    /// UTC, matching the UTC comparison used for the 72-hour check.
    /// </summary>
    private static DateTime NextSchedule() => DateTime.UtcNow.AddSeconds(5);

    /// <summary>
    /// Assertions without screenshots are collected and created in bulk through the assertion
    /// service. Each assertion with a screenshot gets its own child task and synchronization
    /// record. Returns immediately when the list is null or empty.
    /// </summary>
    private async Task TriggerSyncAssertions(FetchTestCaseExecutionDetailsArgs args,
        OrchestratorBackgroundTask backgroundTask,
        OrchestratorTestCaseExecutionDto orchestratorTestCaseExecution, TestCaseLogDto testCaseLog,
        IOrchestratorSynchronizationTaskService tceDetailsTaskService, IServiceScope scope,
        CancellationToken ct)
    {
        _logger.LogInformation(
            "TestCaseExecution sync: TestCaseExecutionId={TestCaseExecutionId}, TestCaseLogId={TestCaseLogId}. AssertionCount={AssertionCount}",
            args.TestCaseExecutionId, testCaseLog.Id, orchestratorTestCaseExecution.TestCaseAssertions?.Count());
        
        if (orchestratorTestCaseExecution.TestCaseAssertions == null ||
            !orchestratorTestCaseExecution.TestCaseAssertions.Any())
        {
            return;
        }

        // Counts every assertion, not only screenshot ones, so AssertionNumber is the 1-based
        // position in the full list. For example, with [no shot, shot, no shot, shot], the two
        // child tasks get numbers 2 and 4.
        var assertionCount = 0;
        var bulkCreateAssertion = new List<CreateTestCaseLogAssertion>();
        foreach (var assertion in orchestratorTestCaseExecution.TestCaseAssertions)
        {
            assertionCount++;
            if (assertion.HasScreenshot == false)
            {
                var createTestCaseLogAssertion = _mapper.Map<CreateTestCaseLogAssertion>(assertion);
                bulkCreateAssertion.Add(createTestCaseLogAssertion);
            }
            else
            {
                // The child task keeps this task's correlation and tenant, and gets up to 12
                // retries with a 60-second timeout.
                var task = await _taskService.EnqueueAsync<SyncAssertionAndScreenshotHandler>(new
                    SyncAssertionAndScreenshotArgs
                    {
                        TestCaseLogId = testCaseLog.Id,
                        Assertion = assertion,
                        AssertionNumber = assertionCount,
                        FolderKeys = args.FolderKeys
                    }, new BackgroundTaskOptions
                {
                    CorrelationId = backgroundTask.CorrelationId,
                    TenantId = backgroundTask.TenantId,
                    MaxRetries = 12,
                    Timeout = TimeSpan.FromSeconds(60)
                }, ct);
                // TenantId.Value requires the background task to carry a tenant id. The record's
                // NEW status makes it count as active for the parent.
                await tceDetailsTaskService.CreateAsync(new CreateOrchestratorSynchronizationTask()
                {
                    TaskId = task.Id,
                    ParentTaskId = backgroundTask.Id,
                    TestSetExecutionId = orchestratorTestCaseExecution.TestSetExecutionId,
                    Status = OrchestratorSynchronizationTaskStatus.NEW,
                    TenantId = backgroundTask.TenantId.Value,
                    LastUpdated = DateTime.UtcNow
                });
            }
        }

        // Performing sync create bulk assertions
        if (bulkCreateAssertion.Any())
        {
            _logger.LogInformation(
                "TestCaseExecution sync: TestCaseExecutionId={TestCaseExecutionId}, BulkCreateAssertion creation, count={bulkCreateAssertionCount}.",
                args.TestCaseExecutionId, bulkCreateAssertion.Count);
            
            var testCaseLogAssertionService =
                scope.ServiceProvider.GetRequiredService<IServiceProxy<ITestCaseLogAssertionService>>();

            // Assertions are sent in batches sized by MaxAssertionCountPerRequest, with one
            // BulkCreateAsync call per batch.
            var batches = bulkCreateAssertion.Batch(_applicationConfiguration.MaxAssertionCountPerRequest);
            foreach (var assertionBatch in batches)
            {
                _logger.LogInformation(
                    "TestCaseExecution sync: TestCaseExecutionId={TestCaseExecutionId}, BulkCreateAssertion creation, BatchCount={assertionBatchCount}.",
                    args.TestCaseExecutionId, assertionBatch.Count());
                // Each batch is tied to the same test case log and uses the Orchestrator JobKey as
                // its correlation id.
                var createTestCaseLogAssertions = new CreateTestCaseLogAssertions()
                {
                    Assertions = assertionBatch,
                    TestCaseLogId = testCaseLog.Id,
                    CorrelationId = orchestratorTestCaseExecution.JobKey
                };
                await testCaseLogAssertionService.Service.BulkCreateAsync(createTestCaseLogAssertions);
            }
        }
    }

    /// <summary>
    /// Every attachment becomes its own child task, with no bulk path. The attachment's metadata
    /// from Orchestrator travels in the task arguments. Returns immediately when the list is null
    /// or empty.
    /// </summary>
    private async Task TriggerSyncTestCaseExecutionAttachments(FetchTestCaseExecutionDetailsArgs args,
        OrchestratorBackgroundTask backgroundTask,
        OrchestratorTestCaseExecutionDto orchestratorTestCaseExecution, TestCaseLogDto testCaseLog,
        IOrchestratorSynchronizationTaskService testCaseExecutionDetailsTaskService, CancellationToken ct)
    {
        _logger.LogInformation(
            "TestCaseExecution sync: TestCaseExecutionId={TestCaseExecutionId}, TestCaseLogId={TestCaseLogId}. AttachmentCount={AttachmentCount}",
            args.TestCaseExecutionId, testCaseLog.Id, orchestratorTestCaseExecution.TestCaseExecutionAttachments?.Count());
        
        if (orchestratorTestCaseExecution.TestCaseExecutionAttachments == null ||
            !orchestratorTestCaseExecution.TestCaseExecutionAttachments.Any())
        {
            return;
        }
       
        foreach (var attachment in orchestratorTestCaseExecution.TestCaseExecutionAttachments)
        {
            // Same retry count, timeout, correlation and tenant as the screenshot-assertion tasks.
            var task = await _taskService.EnqueueAsync<FetchTestCaseExecutionAttachmentHandler>(new
                FetchTestCaseExecutionAttachmentArgs
                {
                    TestCaseLogId = testCaseLog.Id,
                    AttachmentId = attachment.Id,
                    FileName = attachment.FileName,
                    Tags = attachment.Tags,
                    MimeType = attachment.MimeType,
                    CreationTime = attachment.Created,
                    FolderKeys = args.FolderKeys
                }, new BackgroundTaskOptions
            {
                CorrelationId = backgroundTask.CorrelationId,
                TenantId = backgroundTask.TenantId,
                MaxRetries = 12,
                Timeout = TimeSpan.FromSeconds(60)
            }, ct);
            // The child record links the attachment task to this task, so the parent keeps polling
            // until it is no longer active.
            await testCaseExecutionDetailsTaskService.CreateAsync(new CreateOrchestratorSynchronizationTask()
            {
                TaskId = task.Id,
                ParentTaskId = backgroundTask.Id,
                TestSetExecutionId = orchestratorTestCaseExecution.TestSetExecutionId,
                Status = OrchestratorSynchronizationTaskStatus.NEW,
                TenantId = backgroundTask.TenantId.Value,
                LastUpdated = DateTime.UtcNow
            });
        }
    }

    /// <summary>
    /// Fetches one test case execution from Orchestrator by its long id within the given folders.
    /// </summary>
    private async Task<OrchestratorTestCaseExecutionDto> GetOrTestCaseExecutionAsync(IServiceProvider serviceProvider,
        FetchTestCaseExecutionDetailsArgs args)
    {
        var orchestratorRestService = serviceProvider.GetRequiredService<IOrchestratorRestService>();

        // The TestCase expansion includes Definition, which supplies UniqueId for the status
        // update. The assertion and attachment expansions supply the lists that drive the child
        // tasks. Without these expansions, those values would not be in the response.
        var expandProperties = new List<OrchestratorTestCaseExecutionExpandProperty>
        {
            new OrchestratorTestCaseExecutionExpandProperty
            {
                Property =
                    OrchestratorTestCaseExecutionExpand.TestCase,
                Expand = ["Definition"]
            },
            new OrchestratorTestCaseExecutionExpandProperty
            {
                Property =
                    OrchestratorTestCaseExecutionExpand.TestCaseAssertions
            },
            new OrchestratorTestCaseExecutionExpandProperty
            {
                Property =
                    OrchestratorTestCaseExecutionExpand.TestCaseExecutionAttachments
            }
        };

        try
        {
            var testCaseExecutionDto = await orchestratorRestService.GetTestCaseExecutionAsync(
                args.TestCaseExecutionId, args.FolderKeys, expandProperties);
            return testCaseExecutionDto;
        }
        catch (Exception ex)
        {
            // Logs and rethrows the same exception, so ExecuteAsync fails before opening its unit
            // of work.
            _logger.LogError(ex, "Failed to fetch Test Case Execution Details from Orchestrator, testCaseExecutionId={}", args.TestCaseExecutionId);
            throw;
        }
    }
}
