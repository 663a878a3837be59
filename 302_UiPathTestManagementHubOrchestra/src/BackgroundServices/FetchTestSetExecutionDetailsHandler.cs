/*
 * Runs as a rescheduling background task that brings one Orchestrator test set execution's results
 * into Test Management. While the synchronization task is NEW, it first checks that coverage is
 * enabled and that TM has test executions for the set. It then waits until Orchestrator reports
 * coverage Completed, downloads every attachment concurrently, and in one unit of work attaches
 * each file to all those test executions and marks the task COMPLETED. On later runs it counts the
 * synchronization tasks for the test set execution, and at a count of 1 it finalizes the set,
 * notifies consumers, deletes the task and stops. Otherwise it reschedules 10 seconds later, and
 * it fails once the task is more than 72 hours old.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using System.Collections.Generic;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.SignalR.EventHandlers;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices;

[BackgroundTaskHandler("FetchTestSetExecutionDetailsHandler")]
public class FetchTestSetExecutionDetailsHandler : IBackgroundTaskHandler<FetchTestSetExecutionDetailsArgs, OrchestratorBackgroundTask>
{
    private const string HandlerName = "FetchTestSetExecutionDetailsHandler";
    private readonly ILogger<FetchTestSetExecutionDetailsHandler> _logger;
    /// <summary>
    /// The handler opens its own DI scope on each run, so scoped services such as the unit of work
    /// and the domain services live for one execution only.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public FetchTestSetExecutionDetailsHandler(ILogger<FetchTestSetExecutionDetailsHandler> logger
        , IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(FetchTestSetExecutionDetailsArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        // Age is measured from the task's CreationTime, not from the last run, so rescheduling
        // never extends the limit: a task created 73 hours ago fails before any service is
        // resolved.
        var taskStartedTotalHours = DateTime.UtcNow.Subtract(backgroundTask.CreationTime).TotalHours;
        if (taskStartedTotalHours > 72)
        {
            return BackgroundTaskResult.Failed(new Exception($"Task canceled, since it exceeded the timeout of {72} hours"),
                true, false);
        }

        using var scope = _serviceScopeFactory.CreateScope();
        var orSyncTaskService = scope.ServiceProvider.GetRequiredService<IOrchestratorSynchronizationTaskService>();
        var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
        var testExecutionService = scope.ServiceProvider.GetRequiredService<Services.ITestExecutionService>();
        var testSetExecutionService = scope.ServiceProvider.GetRequiredService<ITestSetExecutionService>();
        var orchestratorRestService = scope.ServiceProvider.GetRequiredService<IOrchestratorRestService>();
        var tmTestExecutionService = scope.ServiceProvider.GetRequiredService<TestManagement.Abstractions.ServiceInterfaces.ITestExecutionService>();

        // The synchronization task record is looked up with the background task's own Id, and the
        // same Id is later used to update or delete it.
        var tseDetailsTask = await orSyncTaskService.GetAsync(backgroundTask.Id);
        if (tseDetailsTask == null)
        {
            _logger.LogInformation(
                "TestSetExecution sync: TestSetExecutionId={TestSetExecutionId}, OrchestratorSynchronizationTask not found. BgTaskId={BgTaskId}",
                args.TestSetExecutionId, backgroundTask.Id);

            // A missing synchronization record is thrown as an exception instead of being returned
            // as a BackgroundTaskResult.
            throw new CustomNotFoundException("Orchestrator Synchronization Task does not exist");
        }

        // NEW means attachments have not been imported yet; any other status goes to the
        // completion check in the else branch.
        if (tseDetailsTask.Status == OrchestratorSynchronizationTaskStatus.NEW)
        {
            _logger.LogInformation("TestSetExecution sync: TestSetExecutionId={}, CoverageEnabled={}",
                args.TestSetExecutionId, args.CoverageEnabled);

            var (shouldProceed, testExecutions) =
                await GetAllByTestSetExecutionIdIfCoverageEnabled(args, testExecutionService);

            // With coverage off or no TM executions, the task is still marked COMPLETED and
            // rescheduled, so the next run takes the else branch and finalizes the test set
            // without importing anything.
            if (!shouldProceed)
            {
                await orSyncTaskService.UpdateAsync(
                    new UpdateOrchestratorSynchronizationTask
                    {
                        TaskId = backgroundTask.Id,
                        Status = OrchestratorSynchronizationTaskStatus.COMPLETED,
                        LastUpdated = DateTime.Now
                    });

                _logger.LogInformation(
                    "TestSetExecution sync: TestSetExecutionId={}, No coverage or No executions in TM. No need to sync.",
                    args.TestSetExecutionId);

                return BackgroundTaskResult.Continue(NextSchedule());
            }

            var folderService = scope.ServiceProvider.GetRequiredService<IFolderService>();
            var testExecutionAttachmentFacade =
                scope.ServiceProvider.GetRequiredService<IServiceProxy<ITestExecutionAttachmentFacade>>();

            var folder = await folderService.GetFolderByIdAsync(args.FolderId);
            var orchestratorTestSetExecution = await GetTestSetExecutionsWithAttachments(args.TestSetExecutionId, orchestratorRestService, folder.FolderKeys());
            // Status stays NEW here, so the run 10 seconds later fetches the execution again; this
            // repeats until coverage is Completed or the 72-hour limit is hit.
            if (orchestratorTestSetExecution.CoverageStatus != CoverageStatus.Completed)
            {
                _logger.LogInformation("TestSetExecution sync: TestSetExecutionId={TestSetExecutionId}, CoverageStatus={CoverageStatus}",
                    args.TestSetExecutionId, orchestratorTestSetExecution.CoverageStatus);
                return BackgroundTaskResult.Continue(NextSchedule());
            }

            // Every attachment is later linked to all of these project and test execution pairs,
            // not to one execution each.
            var projectIdsAndTestExecutionIdTuples =
                testExecutions.Select(x => (x.ProjectId, x.Id));
            // A null attachment list is treated as empty, which leaves only the status update
            // inside the unit of work.
            var attachments = orchestratorTestSetExecution.Attachments ?? Enumerable.Empty<TestSetExecutionAttachmentDto>();

            _logger.LogInformation("TestSetExecution sync:  Tm TestExecutionIds:{}, attachmentCount={}", projectIdsAndTestExecutionIdTuples, attachments.Count());

            // ToList starts one download per attachment right away and keeps the tasks, so they
            // run concurrently and can be read again in the loop below; if any download throws,
            // WhenAll rethrows and nothing is written.
            var createCommandTasks = attachments
                .Select(attachment => DownloadCoverageAndCreateTestExecutionAttachmentCommand(orchestratorRestService,
                    backgroundTask, attachment, folder.FolderKeys()))
                .ToList();

            await Task.WhenAll(createCommandTasks);

            // The attachment records and the COMPLETED status are written in one new unit of work,
            // committed by CompleteAsync at the end; an exception before that leaves the task NEW
            // for the next run.
            using (var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew))
            {
                // OBS: Careful with AddAndSaveToDatabaseAsync, let it save all at once with CompleteAsync()
                foreach (var createCommandTask in createCommandTasks)
                {
                    // Every task has already finished after WhenAll, so this await only takes its
                    // result.
                    var createCommand = await createCommandTask;
                    createCommand.ProjectIdsAndTestExecutionIds = projectIdsAndTestExecutionIdTuples;
                    await testExecutionAttachmentFacade.Service.AddSameAttachmentForMultipleTestExecutionsAsync(
                        createCommand, AttachmentSource.Orchestrator);
                }

                await orSyncTaskService.UpdateAsync(
                    new UpdateOrchestratorSynchronizationTask
                    {
                        TaskId = backgroundTask.Id,
                        Status = OrchestratorSynchronizationTaskStatus.COMPLETED,
                        LastUpdated = DateTime.Now
                    });

                await unitOfWork.CompleteAsync(ct);
            }
        }
        else
        {
            // Runs once the task is no longer NEW, for example after an import or after the
            // no-coverage path set it to COMPLETED.
            var activeChildCount =
                await orSyncTaskService.GetTasksCountForTestSetExecutionId(args.TestSetExecutionId);
            _logger.LogInformation(
                "TestSetExecution sync - Subsequent Run: TestSetExecutionId={}, activeChildCount={}",
                args.TestSetExecutionId, activeChildCount);

            // Only a count of exactly 1 finalizes the test set; with 2 or more tasks the handler
            // keeps rescheduling every 10 seconds.
            if (activeChildCount == 1)
            {
                await MarkTestSetSynchronizationCompleteAsync(args, testExecutionService, testSetExecutionService,
                    tmTestExecutionService);

                // The record is deleted and Ok is returned instead of Continue, so no further run
                // is scheduled.
                await orSyncTaskService.DeleteAsync(
                    new DeleteOrchestratorSynchronizationTask
                    {
                        TaskId = backgroundTask.Id
                    });

                _logger.LogInformation(
                    "TestSetExecution sync - Done: TestSetExecutionId={}",
                    args.TestSetExecutionId);

                return BackgroundTaskResult.Ok;
            }
        }

        return BackgroundTaskResult.Continue(NextSchedule());
    }

    /// <summary>
    /// Returns null for the executions when coverage is disabled; the caller reads the list only
    /// when shouldProceed is true.
    /// </summary>
    private static async Task<(bool shouldProceed, IEnumerable<TestExecutionDto> testExecutions)>
        GetAllByTestSetExecutionIdIfCoverageEnabled(FetchTestSetExecutionDetailsArgs args,
            Services.ITestExecutionService testExecutionService)
    {
        // Optimization: if coverage isn't enabled, don't bother retrieving test executions from TM and OR.
        if (!args.CoverageEnabled)
        {
            return (false, null);
        }

        // This is used to fetch all TestExecutions that were created with a certain TestSetExecution
        // We will use {test execution attachment model ids}X{test execution ids} later to let the attachments have the same trace id
        var testExecutions = await testExecutionService.GetAllByTestSetExecutionIdAsync(args.TestSetExecutionIdTmDb);
        // An empty result yields false, so a test set with no TM executions is not synced.
        return (testExecutions.Any(), testExecutions);
    }


    /// <summary>
    /// Each reschedule is 10 seconds from now in UTC.
    /// </summary>
    private static DateTime NextSchedule()
    {
        return DateTime.UtcNow.AddSeconds(10);
    }
    
    /// <summary>
    /// Finalization runs in a fixed order: mark the TM test set execution synchronized, update its
    /// test executions from it, then for each updated execution publish the synchronized event,
    /// send the finish command and push a "Finished" status, one execution at a time.
    /// </summary>
    private async Task MarkTestSetSynchronizationCompleteAsync(
        FetchTestSetExecutionDetailsArgs args,
        Services.ITestExecutionService testExecutionService,
        ITestSetExecutionService testSetExecutionService,
        TestManagement.Abstractions.ServiceInterfaces.ITestExecutionService tmTestExecutionService)
    {
        var testSetExecution =
            await testSetExecutionService.MarkSynchronizationCompleteAsync(args.TestSetExecutionIdTmDb);

        var updatedTestExecutions = await testExecutionService.UpdateTestExecutionsAsync(testSetExecution);

        foreach (var testExecution in updatedTestExecutions)
        {
            // The event carries the RunId read from the TM test execution, while the finish
            // command below uses the RunId from the task arguments.
            var tmTestExecution = await tmTestExecutionService.GetByIdAsync(testExecution.Id);

            await testExecutionService.PublishOrchestratorSynchronizedEvent(testExecution.Id, testExecution.ProjectId,
                tmTestExecution.RunId);

            await testExecutionService.SendFinishCommand(
                testExecution.Id, args.RunId);
            await NotifyConsumersAsync(testExecution.Id.ToString(), "Finished");
        }
    }

    /// <summary>
    /// Adds a log entry naming the test set execution, then rethrows with throw; so the original
    /// stack trace reaches the scheduler.
    /// </summary>
    private async Task<OrchestratorTestSetExecutionDto> GetTestSetExecutionsWithAttachments(long testSetExecutionId,
        IOrchestratorRestService orchestratorRestService, FolderKeysDto folderKeys)
    {
        try
        {
            var testSetExecution =
                await orchestratorRestService.GetTestSetExecutionsWithAttachmentsAsync(testSetExecutionId, folderKeys);
            return testSetExecution;
        }
        catch (Exception e)
        {
            _logger.LogError(e,
                "TestSetExecution sync: Orchestrator API to fetch meta data failed, testSetExecutionId={}",
                testSetExecutionId);
            throw;
        }
    }

    /// <summary>
    /// Opens a separate scope per notification to resolve the SignalR handler.
    /// </summary>
    private async Task NotifyConsumersAsync(string executionId, string status)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var registrationEventHandler = scope.ServiceProvider.GetRequiredService<ISignalREventHandler>();
        await registrationEventHandler.NotifyConsumersAsync(new TestExecutionStatusUpdateEvent
        {
            ExecutionId = executionId,
            Status = status
        });
    }

    /// <summary>
    /// Builds the command without ProjectIdsAndTestExecutionIds; the caller fills them in after
    /// every download has finished.
    /// </summary>
    private async Task<AddSameAttachmentForMultipleTestExecutions> DownloadCoverageAndCreateTestExecutionAttachmentCommand(
        IOrchestratorRestService orchestratorRestService,
        OrchestratorBackgroundTask backgroundTask,
        TestSetExecutionAttachmentDto attachment,
        FolderKeysDto folderKeys)
    {
        try
        {
            var orchFile = await orchestratorRestService.GetTestSetExecutionAttachmentAsStreamByAttachmentIdAsync(
                attachment.Id, folderKeys);

            var createAttachments = new AddSameAttachmentForMultipleTestExecutions
            {
                Stream = orchFile.Content,
                FileName = attachment.FileName,
                Tags = attachment.Tags,
                Created = attachment.Created,
                FileSize = orchFile.ContentLength.GetValueOrDefault(),
                CorrelationId = backgroundTask.CorrelationId.Value
            };
            return createAttachments;
        }
        catch (Exception e)
        {
            _logger.LogError(e,
                "TestSetExecution sync: Failed to download Orchestrator attachment, AttachmentId={}",
                attachment.Id);
            throw;
        }
    }

}
