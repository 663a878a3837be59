/*
 * Handles a MaintenanceEnding event by closing the tenant's current reconciliation, starting a new
 * one and queueing two background reconciliation tasks. A new DI scope is created for each
 * message, so every service resolved here works inside the same unit of work. The unit of work is
 * completed only after both tasks are enqueued; if an earlier step throws, CompleteAsync is never
 * reached.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.BackgroundServices;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Orchestrator.Handlers;

public class MaintenanceHandler : BaseEventHandler, IHandle<MaintenanceEnding>
{
    private readonly ILogger<MaintenanceHandler> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Supplies the reconciliation buffer, retry count and timeout that Handle copies into each
    /// enqueued task.
    /// </summary>
    private readonly OrchestratorConfiguration _configuration;

    public MaintenanceHandler(
        ILogger<MaintenanceHandler> logger,
        IServiceScopeFactory serviceScopeFactory,
        IOptions<OrchestratorConfiguration> configuration,
        ISimpleServiceBus simpleServiceBus) : base(simpleServiceBus)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _configuration = configuration?.Value;
    }

    public async Task Handle(MaintenanceEnding message)
    {
        _logger.LogInformation($"Received {nameof(MaintenanceEnding)} event: {message}");

        // The scope lives until Handle returns, which keeps the unit of work and the resolved
        // services alive across all the awaits below.
        using var scope = _serviceScopeFactory.CreateScope();
        var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
        using (var uow = uowProvider.Create(TransactionOption.Required))
        {
            var reconciliationService = scope.ServiceProvider.GetRequiredService<IReconciliationService>();
            // The tenant's current reconciliation is finished before a new one starts, and only
            // the new reconciliation's id is passed on to the first task.
            await reconciliationService.FinishReconciliationForTenant(message.TenantId);
            var reconciliationId = await reconciliationService.StartReconciliationForTenant(message);

            var taskService = scope.ServiceProvider.GetRequiredService<IBackgroundTaskService<OrchestratorBackgroundTask>>();

            // This execution-level task is deduplicated on the new reconciliation id, so each
            // reconciliation gets its own deduplication key.
            await taskService.EnqueueAsync<TestSetExecutionsReconciliationHandler>(
                new TestSetExecutionsReconciliationArgs
                {
                    ReconciliationId = reconciliationId,
                    ReconciliationBufferInHours = _configuration.ReconciliationBufferInHours
                },
                new BackgroundTaskOptions
                {
                    DeduplicationScope = reconciliationId.ToString(),
                    TenantId = message.TenantId,
                    MaxRetries = _configuration.ReconciliationMaxRetries,
                    Timeout = TimeSpan.FromSeconds(_configuration.ReconciliationTimeoutInSeconds),
                    CorrelationId = message.CorrelationId
                });

            // This task takes no arguments and is deduplicated on the tenant id, so its key stays
            // the same for a tenant across reconciliations.
            await taskService.EnqueueAsync<TestSetsReconciliationHandler>(
                new TestSetsReconciliationArgs(),
                new BackgroundTaskOptions
                {
                    DeduplicationScope = message.TenantId.ToString(),
                    TenantId = message.TenantId,
                    MaxRetries = _configuration.ReconciliationMaxRetries,
                    Timeout = TimeSpan.FromSeconds(_configuration.ReconciliationTimeoutInSeconds),
                    CorrelationId = message.CorrelationId
                });

            var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
            // Commits the enqueued work, passing the current operation's cancellation token.
            await uow.CompleteAsync(operationContextAccessor.CancellationToken);
        }
    }
}
