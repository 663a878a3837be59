/*
 * Polls one test set re-execution until it has been synchronized. Each run opens a fresh
 * dependency-injection scope and loads the batch execution from the Orchestrator REST service. It
 * then resolves that execution's folder, and both calls share one sync context. Next it asks the
 * Orchestrator facade to synchronize the re-execution, with auto-cancellation switched on once the
 * background task is more than 72 hours old. A true reply marks the re-execution and ends the
 * task; false reschedules the same task five seconds later.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundTasks;

/// <summary>
/// Background task responsible for synchronizing test set re-executions.
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class ReExecutionSyncBackgroundTaskHandler : IBackgroundTaskHandler<ReExecutionSyncBackgroundTaskHandlerArgs, OrchestratorBackgroundTask>
{
    private const string HandlerName = "ReExecutionSyncBackgroundTaskHandler";
    private readonly ILogger<ReExecutionSyncBackgroundTaskHandler> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public ReExecutionSyncBackgroundTaskHandler(ILogger<ReExecutionSyncBackgroundTaskHandler> logger, IServiceScopeFactory serviceScopeFactory) 
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(
        ReExecutionSyncBackgroundTaskHandlerArgs args,
        OrchestratorBackgroundTask backgroundTask,
        CancellationToken ct = default)
    {
        _logger.LogInformation("{HandlerName} started.", HandlerName);

        // One scope per run, so every scoped service resolved below lives only as long as this
        // execution and is disposed when the method returns.
        using var scope = _serviceScopeFactory.CreateScope();
        // A single context is created per run and passed to both the folder lookup and the
        // synchronization call, so they work on the same sync state.
        var orchestratorSyncContext = new OrchestratorExecutionSyncContext();

        var orchestratorRestService = scope.ServiceProvider.GetRequiredService<IOrchestratorRestService>();
        var folderFacade = scope.ServiceProvider.GetRequiredService<IFolderFacade>();
        var orchestratorFacade = scope.ServiceProvider.GetRequiredService<IOrchestratorFacade>();
        var testSetExecutionService = scope.ServiceProvider.GetRequiredService<ITestSetExecutionService>();

        try
        {
            var testSetExecution = await orchestratorRestService.GetTestSetExecutionAsync(args.BatchExecutionKey);
            var folder = await folderFacade.GetOrUpsertFolderAsync(orchestratorSyncContext, testSetExecution.FolderId);

            // Age is measured from when the background task was created, not from this run, so it
            // keeps growing across reschedules.
            var reExecutionTotalHours = DateTime.UtcNow.Subtract(backgroundTask.CreationTime).TotalHours;
            // The threshold is strict: a task created 73 hours ago gives true, while one exactly
            // 72 hours old still gives false.
            var isAutoCancelation = reExecutionTotalHours > 72;
            var requiredReceiveMessages = await orchestratorFacade.SynchronizeReExecutionAsync(orchestratorSyncContext, testSetExecution, folder, isAutoCancelation);

            // Only a true result from the facade finishes the task; any false result falls through
            // to another poll.
            if (requiredReceiveMessages)
            {
                await testSetExecutionService.MarkTestSetReExecutionAsync(args.TestSetExecutionId);
                return BackgroundTaskResult.Ok;
            }

            return BackgroundTaskResult.Continue(NextSchedule());
        }
        catch (Exception e)
        {
            // The batch execution key is logged and the exception is rethrown, so the scheduler
            // sees the failure instead of a Continue or Ok result.
            _logger.LogError(e, "Error during re-execute synchronization for batch execution key {BatchExecutionKey}.", args.BatchExecutionKey);
            throw;
        }
    }

    /// <summary>
    /// The next attempt is set five seconds after the current UTC time.
    /// </summary>
    private static DateTime NextSchedule() => DateTime.UtcNow.AddSeconds(5);
 
}

/// <summary>
/// Arguments for one handler run: the test set execution to mark and the batch execution key used
/// to fetch it.
/// </summary>
public class ReExecutionSyncBackgroundTaskHandlerArgs
{
    public Guid TestSetExecutionId { get; set; }
    public Guid BatchExecutionKey { get; set; }
}
