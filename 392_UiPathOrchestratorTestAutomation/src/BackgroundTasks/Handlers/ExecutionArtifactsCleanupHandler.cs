/*
 * Cleans up stored artifacts for a batch of test set executions as a background task. The task's
 * runtime info must carry a tenant id; without one the handler logs a warning and reports success
 * with nothing cleaned. For a valid tenant it creates one persistence client and passes it to each
 * per-execution cleanup call, so every key reuses that client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using UiPath.Orchestrator.TestAutomation.DataAccess.Abstractions;
using UiPath.Orchestrator.TestAutomation.EntityFramework.Interfaces;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.TestAutomation.DataAccess.BackgroundTasks.Handlers;

public class ExecutionArtifactsCleanupArgs
{
    public IEnumerable<Guid> TestSetExecutionKeys { get; set; }
}

[BackgroundTaskHandler(HandlerName)]
public class ExecutionArtifactsCleanupHandler : TestAutomationBaseHandler<ExecutionArtifactsCleanupArgs>
{
    private const string HandlerName = "ExecutionArtifactsCleanupHandler";

    private readonly ITestAutomationPersistenceStorage _taPersistenceStorage;
    private readonly ITestSetExecutionStorage _testSetExecutionStorage;
    public ExecutionArtifactsCleanupHandler(IUnitOfWorkManager unitOfWorkManager,
        ILogger logger,
        ITestAutomationPersistenceStorage taPersistenceStorage,
        ITestSetExecutionStorage testSetExecutionStorage) : base(unitOfWorkManager, logger)
    {
        _taPersistenceStorage = taPersistenceStorage;
        _testSetExecutionStorage = testSetExecutionStorage;
    }

    public override async Task<BackgroundTaskResult> ExecuteAsync(ExecutionArtifactsCleanupArgs args, ITestAutomationBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default(CancellationToken))
    {
        // Returning Ok rather than throwing means a task with no tenant is reported as successful
        // even though no cleanup ran.
        if (!backgroundTask.TenantId.HasValue)
        {
            Logger.Warn("Cannot infer TenantId from task options");

            return BackgroundTaskResult.Ok;
        }

        // Create one client for all Test Set executions being handled in the task.
        var client = await _taPersistenceStorage.CreateClientAsync(backgroundTask.TenantId.Value);

        // Failures are collected instead of rethrown at once so every key still gets a cleanup
        // attempt; e.g. for keys A, B, C where B fails, A and C are still cleaned and B's
        // exception surfaces after the loop.
        var thrownExceptions = new List<Exception>();
        // An empty key sequence makes no cleanup calls and returns Ok; a null one throws before
        // any cleanup.
        foreach (var testSetExecutionKey in args.TestSetExecutionKeys)
        {
            try
            {
                await _testSetExecutionStorage.CleanupAsync(backgroundTask.TenantId.Value, testSetExecutionKey, client);
            }
            catch (Exception ex)
            {
                thrownExceptions.Add(ex);
            }
        }

        if (thrownExceptions.Count > 0)
        {
            // A single failure is rethrown as its own exception; two or more are wrapped together
            // in an AggregateException.
            if (thrownExceptions.Count > 1)
            {
                throw new AggregateException("There was an error while cleaning up execution artifacts", thrownExceptions);
            }
            else
            {
                throw thrownExceptions[0];
            }
        }

        return BackgroundTaskResult.Ok;
    }
}
