/*
 * Schedules background tasks that pull execution details from Orchestrator, either for a whole
 * test set execution or for one test case execution, and skips scheduling when a task with the
 * same correlation id is already known. Each trigger opens its own service scope, checks for an
 * existing task by correlation id, and otherwise opens a new unit of work, enqueues the handler
 * task, records a tracking entry marked IN_PROGRESS for the returned task id, and then completes
 * the unit of work. Test set syncs correlate on the test set execution's Id, test case syncs on
 * the job key.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.BackgroundServices;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

public class OrchestratorDataSynchronizationFacade : IOrchestratorDataSynchronizationFacade
{
    private readonly ILogger<OrchestratorDataSynchronizationFacade> _logger;
    /// <summary>
    /// Used to create a fresh scope per trigger call, so scoped services such as the unit-of-work
    /// provider and the tracking service are resolved and disposed within that call.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IBackgroundTaskService<OrchestratorBackgroundTask> _taskService;

    public OrchestratorDataSynchronizationFacade(ILogger<OrchestratorDataSynchronizationFacade> logger,
        IServiceScopeFactory serviceScopeFactory,
        IBackgroundTaskService<OrchestratorBackgroundTask> taskService)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _taskService = taskService;
    }

    public async Task TriggerSyncTestSetExecutionDetailsAsync(TestSetExecutionDto testSetExecution, Guid tenantId, CoverageStatus coverageStatus, int runId = 1)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var serviceProvider = scope.ServiceProvider;
        var orSyncTaskService = serviceProvider.GetRequiredService<IOrchestratorSynchronizationTaskService>();

        // The correlation id is the Id field rather than TestSetExecutionId; the same value is
        // also passed as TestSetExecutionIdTmDb, so the duplicate check and the enqueued task
        // share one key.
        Guid taskCorrelationId = testSetExecution.Id;
        if (await TaskExistsToFetchExecutionDetailsAsync(taskCorrelationId))
            _logger.LogInformation("TestSetExecution sync: bgTask available already, TestSetExecutionId={TestSetExecutionId}", testSetExecution.TestSetExecutionId);
        else
        {
            _logger.LogInformation("TestSetExecution sync: Enqueue BgTask, TestSetExecutionId={TestSetExecutionId}, coverageStatus={coverageStatus}, CoverageEnabled={CoverageEnabled}",
                                    testSetExecution.TestSetExecutionId, coverageStatus, CoverageEnabled(coverageStatus));
            var uowProvider = serviceProvider.GetRequiredService<IUnitOfWorkProvider>();
            // RequiresNew gives this enqueue and its tracking entry their own unit of work, which
            // is only completed at the end of this branch.
            using var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew);

            // Each task allows up to 12 retries with a 300-second timeout. CoverageEnabled is
            // false only when coverageStatus is Disabled; any other status sets it to true.
            IBackgroundTaskInfo task = await _taskService.EnqueueAsync<FetchTestSetExecutionDetailsHandler>(new FetchTestSetExecutionDetailsArgs()
            {
                TestSetExecutionId = testSetExecution.TestSetExecutionId,
                TestSetExecutionIdTmDb = testSetExecution.Id,
                FolderId = testSetExecution.FolderId,
                CoverageEnabled = CoverageEnabled(coverageStatus),
                RunId = runId
            },
            new()
            {
                CorrelationId = taskCorrelationId,
                MaxRetries = 12,
                Timeout = TimeSpan.FromSeconds(300),
                TenantId = tenantId,
            });
            // Must run after the enqueue because it stores the id of the task that was just
            // created; the entry has no parent task.
            await orSyncTaskService.CreateAsync(new()
            {
                TaskId = task.Id,
                ParentTaskId = null,
                TestSetExecutionId = testSetExecution.TestSetExecutionId,
                Status = OrchestratorSynchronizationTaskStatus.IN_PROGRESS,
                TenantId = tenantId,
                LastUpdated = DateTime.UtcNow
            });

            await unitOfWork.CompleteAsync();
        }
    }

    public async Task TriggerSyncTestCaseExecutionDetailsAsync(TestCaseDto testCase, long testCaseExecutionId, Guid jobKey, TestSetExecutionDto testSetExecution, Guid testExecutionId, Guid tenantId)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var serviceProvider = scope.ServiceProvider;
        var orSyncTaskService = serviceProvider.GetRequiredService<IOrchestratorSynchronizationTaskService>();

        // Correlating on the job key allows at most one pending fetch per job, no matter which
        // test case or test set execution it is triggered for.
        if (await TaskExistsToFetchExecutionDetailsAsync(jobKey))
            _logger.LogWarning("TestCaseExecution sync: bgTask available already, TestCaseExecutionId={TestCaseExecutionId}", testCaseExecutionId);
        else
        {
            _logger.LogInformation("TestCaseExecution sync: Enqueue BgTask, TestCaseExecutionId={TestCaseExecutionId}", testCaseExecutionId);
            var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
            using var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew);

            // The test set execution is cast to TestSetExecutionWithFolderDto to read its folder
            // keys, so callers must pass that subtype or the cast throws before anything is
            // enqueued. The args carry the Id field, while the tracking entry below stores
            // TestSetExecutionId.
            IBackgroundTaskInfo task = await _taskService.EnqueueAsync<FetchTestCaseExecutionDetailsHandler>(new FetchTestCaseExecutionDetailsArgs()
            {
                TestCaseId = testCase.Id,
                TestExecutionId = testExecutionId,
                TestSetExecutionId = testSetExecution.Id,
                TestCaseExecutionId = testCaseExecutionId,
                JobKey = jobKey,
                ProjectId = testCase.ProjectId,
                FolderKeys = ((TestSetExecutionWithFolderDto)testSetExecution).Folder.FolderKeys()
            },
            new()
            {
                CorrelationId = jobKey,
                MaxRetries = 12,
                Timeout = TimeSpan.FromSeconds(300),
                TenantId = tenantId
            });
            await orSyncTaskService.CreateAsync(new()
            {
                TaskId = task.Id,
                ParentTaskId = null,
                TestSetExecutionId = testSetExecution.TestSetExecutionId,
                Status = OrchestratorSynchronizationTaskStatus.IN_PROGRESS,
                TenantId = tenantId,
                LastUpdated = DateTime.UtcNow
            });

            await unitOfWork.CompleteAsync();
        }
    }

    /// <summary>
    /// Returns true when the task service counts at least one task for the correlation id, and
    /// false when HasNoTasks reports none.
    /// </summary>
    public async Task<bool> TaskExistsToFetchExecutionDetailsAsync(Guid correlationId)
    {
        var taskStatus = await _taskService.GetTaskCountByCorrelationIdAsync(correlationId);
        return !taskStatus.HasNoTasks();
    }

    /// <summary>
    /// Disabled is the only status that turns coverage off.
    /// </summary>
    private static bool CoverageEnabled(CoverageStatus coverageStatus) => coverageStatus != CoverageStatus.Disabled;
}
