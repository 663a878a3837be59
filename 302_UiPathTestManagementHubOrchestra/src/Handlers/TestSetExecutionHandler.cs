/*
 * Handles the created, started and finished events of a test set execution from the service bus.
 * It writes each one to a local test set execution record and passes status changes down to the
 * test executions under it. Every handler opens its own DI scope and first asks the reconciliation
 * service whether the execution is covered; if it is, the handler returns. Created resolves the
 * folder and caches the created record in the sync context under its batch execution key. Started
 * and finished send a status update command. Only when the facade reports a real change do they
 * update child executions, publish a synchronized event for each, and push a SignalR status
 * notice. Finished instead hands off to data synchronization when EnableOrchestratorDataSync is on
 * and the status is not Cancelled.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using UiPath.TestManagementHub.SignalR.EventHandlers;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Orchestrator.Handlers;

/// <summary>
/// Subscribes to three event types through IHandle; the service bus goes only to the base class.
/// </summary>
public class TestSetExecutionHandler : BaseEventHandler,
    IHandle<TestSetExecutionCreated>,
    IHandle<TestSetExecutionStarted>,
    IHandle<TestSetExecutionFinished>
{
    private readonly ILogger<TestSetExecutionHandler> _logger;
    /// <summary>
    /// Handlers resolve their services from a new scope per message, so scoped services such as
    /// facades and the operation context are not shared between messages.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ISignalREventHandler _signalREventHandler;

    public TestSetExecutionHandler(
        ILogger<TestSetExecutionHandler> logger,
        IServiceScopeFactory serviceScopeFactory,
        ISimpleServiceBus simpleServiceBus,
        ISignalREventHandler signalREventHandler) : base(simpleServiceBus)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _signalREventHandler = signalREventHandler;
    }

    public async Task Handle(TestSetExecutionCreated message)
    {
        _logger.LogInformation($"Received {nameof(TestSetExecutionCreated)} event: {message}");

        // Disposing the scope when the method exits also disposes the scoped services resolved
        // from it.
        using var scope = _serviceScopeFactory.CreateScope();

        var reconciliationService = scope.ServiceProvider.GetRequiredService<IReconciliationService>();
        // Only the created handler records a reconciliation boundary, and it does so before
        // checking coverage for the same execution id.
        await reconciliationService.SetReconciliationBoundary(message);

        // A covered execution gets no folder lookup and no record here; the other two handlers
        // skip it the same way.
        if (await reconciliationService.CoveredByReconciliation(message.TestSetExecutionId))
        {
            return;
        }

        var folderFacade = scope.ServiceProvider.GetRequiredService<IFolderFacade>();
        var testSetExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestSetExecutionFacade>();

        var operationContext = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>().OperationContext;

        // This sync context is the same object whose TestSetExecutionCache is written at the end
        // of the method.
        var syncContext = operationContext.GetExecutionSyncContext();

        // The folder id and key in the message are turned into a local folder; the command below
        // uses that folder's Id, not message.FolderId.
        FolderDto folder = await folderFacade.GetOrUpsertFolderAsync(syncContext, new FolderKeysDto(message.FolderId, message.FolderKey));
        // TestSetKey and both times start as null. The started and finished commands fill in the
        // times, but only when RunId is 1.
        var createTestSetExecution = new CreateTestSetExecution
        {
            CorrelationId = message.CorrelationId,
            FolderId = folder.Id,
            BatchExecutionKey = message.BatchExecutionKey,
            TestSetId = message.TestSetId,
            TestSetKey = null,
            Name = message.Name,
            Status = message.Status,
            StartTime = null,
            EndTime = null,
            TestSetExecutionId = message.TestSetExecutionId,
            TriggerType = message.TriggerType
        };
        // The cache is keyed by BatchExecutionKey, so a later created event with the same key
        // replaces the cached value with whatever the facade returns.
        syncContext.TestSetExecutionCache[message.BatchExecutionKey] =
            await testSetExecutionFacade.CreateTestSetExecutionIfNotExistsAsync(createTestSetExecution);
    }

    public async Task Handle(TestSetExecutionStarted message)
    {
        _logger.LogInformation($"Received {nameof(TestSetExecutionStarted)} event: {message}");

        using var scope = _serviceScopeFactory.CreateScope();

        var reconciliationService = scope.ServiceProvider.GetRequiredService<IReconciliationService>();

        if (await reconciliationService.CoveredByReconciliation(message.TestSetExecutionId))
        {
            return;
        }

        var testSetExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestSetExecutionFacade>();

        var updateTestSetExecutionStatus = StartedStatusCommand(message);

        // When statusChanged is false, for example on a repeated started event, nothing further is
        // done.
        var (statusChanged, testSetExecution) = await testSetExecutionFacade.UpdateTestSetExecutionStatusAsync(updateTestSetExecutionStatus);

        if (statusChanged)
        {
            var testExecutionService = scope.ServiceProvider.GetRequiredService<ITestExecutionService>();
            // This is the test management ITestExecutionService, distinct from the one above; it
            // is used only to read each execution's RunId.
            var tmTestExecutionService = scope.ServiceProvider.GetRequiredService<TestManagement.Abstractions.ServiceInterfaces.ITestExecutionService>();
            var allUpdatedExecutions = await testExecutionService.UpdateTestExecutionsAsync(testSetExecution);
            // Each execution gets its synchronized event, carrying the test management RunId,
            // before its "Started" notice is sent.
            foreach (var testExecution in allUpdatedExecutions)
            {
                var tmTestExecution = await tmTestExecutionService.GetByIdAsync(testExecution.Id);
                await testExecutionService.PublishOrchestratorSynchronizedEvent(testExecution.Id, testExecution.ProjectId, tmTestExecution.RunId);
                await NotifyConsumersAsync(testExecution.Id.ToString(), "Started");
            }
        }
    }

    public async Task Handle(TestSetExecutionFinished message)
    {
        _logger.LogInformation("Received {EventName} event: {Message}", nameof(TestSetExecutionFinished), message);
        
        using var scope = _serviceScopeFactory.CreateScope();
        var serviceProvider = scope.ServiceProvider;

        var reconciliationService = serviceProvider.GetRequiredService<IReconciliationService>();
        
        if (await reconciliationService.CoveredByReconciliation(message.TestSetExecutionId))
        {
            return;
        }

        var testSetExecutionFacade = serviceProvider.GetRequiredService<ITestSetExecutionFacade>();
        var testSetExecutionService = serviceProvider.GetRequiredService<ITestSetExecutionService>();
        var featureFlagService = serviceProvider.GetRequiredService<IFeatureFlagService>();
        var operationContext = serviceProvider.GetRequiredService<IOperationContextAccessor>().OperationContext;

        var syncContext = operationContext.GetExecutionSyncContext();
        var testExecutionService = scope.ServiceProvider.GetRequiredService<ITestExecutionService>();

        // When the flag is off, no later data sync will run, so the finish marks synchronization
        // complete at once. When it is on, this is false and completion happens in the sync path
        // below.
        var synchronizationComplete =
            !featureFlagService.IsEnabled(Feature.EnableOrchestratorDataSync);
        var updateTestSetExecutionStatus = FinishedStatusCommand(message, synchronizationComplete);

        var (statusChanged, testSetExecution) = await testSetExecutionFacade.UpdateTestSetExecutionStatusAsync(updateTestSetExecutionStatus);

        if (statusChanged)
        {
            // With the flag on and a non-cancelled status, the method hands off to synchronization
            // and returns, skipping the finish commands below. A cancelled finish always takes the
            // direct path.
            if (featureFlagService.IsEnabled(Feature.EnableOrchestratorDataSync) && message.Status != TestExecutionStatus.Cancelled)
            {
                var testExecutions = await testExecutionService.GetAllByTestSetExecutionIdAsync(testSetExecution.Id);

                // If there are no executions, there is nothing to sync, so the record is marked
                // complete right away.
                if (testExecutions.Any())
                {
                    var ts = serviceProvider.GetRequiredService<IOrchestratorDataSynchronizationFacade>();
                    // The sync is triggered with the tenant id from the sync context and the
                    // message's coverage status and run id.
                    await ts.TriggerSyncTestSetExecutionDetailsAsync(testSetExecution, syncContext.Tenant.Id, message.CoverageStatus, message.RunId);
                }
                else
                {
                    await testSetExecutionService.MarkSynchronizationCompleteAsync(testSetExecution.Id);
                }

                return;
            }

            var tmTestExecutionService = scope.ServiceProvider.GetRequiredService<TestManagement.Abstractions.ServiceInterfaces.ITestExecutionService>();

            // This path is reached when the flag is off or the status is Cancelled.
            var allUpdatedExecutions = await testExecutionService.UpdateTestExecutionsAsync(testSetExecution);

            // For each execution, the synchronized event comes first, then a finish command with
            // the message's RunId, then the "Finished" notice.
            foreach (var testExecution in allUpdatedExecutions)
            {
                var tmTestExecution = await tmTestExecutionService.GetByIdAsync(testExecution.Id);
                await testExecutionService.PublishOrchestratorSynchronizedEvent(testExecution.Id, testExecution.ProjectId, tmTestExecution.RunId);
                await testExecutionService.SendFinishCommand(testExecution.Id, message.RunId);
                await NotifyConsumersAsync(testExecution.Id.ToString(), "Finished");
            }
        }
    }

    /// <summary>
    /// Wraps the execution id and a plain status string in a TestExecutionStatusUpdateEvent and
    /// forwards it to the SignalR handler.
    /// </summary>
    private async Task NotifyConsumersAsync(string executionId, string status)
    {
        var signalREvent = new TestExecutionStatusUpdateEvent
        {
            ExecutionId = executionId,
            Status = status
        };
        await _signalREventHandler.NotifyConsumersAsync(signalREvent);
    }

    /// <summary>
    /// Always sends SynchronizationComplete as false.
    /// </summary>
    private static UpdateTestSetExecutionStatus StartedStatusCommand(TestSetExecutionStarted message)
    {
        var updateTestSetExecutionStatus = new UpdateTestSetExecutionStatus
        {
            CorrelationId = message.CorrelationId,
            BatchExecutionKey = message.BatchExecutionKey,
            TestSetKey = message.TestSetKey,
            Status = message.Status,
            TestSetExecutionId = message.TestSetExecutionId,
            SynchronizationComplete = false
        };
        // StartTime and EndTime are copied only for RunId 1. With RunId 2, for instance, neither
        // property is assigned, so the first run's times are not overwritten in the command.
        if (message.RunId == 1)
        {
            updateTestSetExecutionStatus.StartTime = message.StartTime;
            updateTestSetExecutionStatus.EndTime = message.EndTime;
        }
        return updateTestSetExecutionStatus;
    }

    /// <summary>
    /// Builds the same command as StartedStatusCommand, but takes SynchronizationComplete from the
    /// caller.
    /// </summary>
    private static UpdateTestSetExecutionStatus FinishedStatusCommand(TestSetExecutionFinished message, bool synchronizationComplete)
    {
        var updateTestSetExecutionStatus = new UpdateTestSetExecutionStatus
        {
            CorrelationId = message.CorrelationId,
            BatchExecutionKey = message.BatchExecutionKey,
            TestSetKey = message.TestSetKey,
            Status = message.Status,
            TestSetExecutionId = message.TestSetExecutionId,
            SynchronizationComplete = synchronizationComplete
        };
        
        if (message.RunId == 1)
        {
            updateTestSetExecutionStatus.StartTime = message.StartTime;
            updateTestSetExecutionStatus.EndTime = message.EndTime;
        }
        
        return updateTestSetExecutionStatus;
    }
}
