/*
 * Drives one tenant's reconciliation of test set executions as a repeating background task. On its
 * first run it initializes the reconciliation record and invalidates the tenant's sync status back
 * to the first incomplete execution before the maintenance start minus a buffer. Every run then
 * has the Orchestrator facade reconcile executions under its lock, and compares the tenant's first
 * incomplete execution id with the target ids. Once caught up or expired it finishes the
 * reconciliation and returns Ok; otherwise it returns Continue after the configured interval.
 * ExecuteAsync hands off to the base class's OnExecuteCallbackAsync, which these overrides plug
 * into.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    /// <summary>
    /// ReconciliationId selects the record to drive. ReconciliationBufferInHours widens the
    /// look-back before the maintenance start when the reconciliation is initialized.
    /// </summary>
    public class TestSetExecutionsReconciliationArgs
    {
        public Guid ReconciliationId { get; set; }
        public int ReconciliationBufferInHours { get; set; }
    }

    [BackgroundTaskHandler(HandlerName)]
    public class TestSetExecutionsReconciliationHandler : BaseTenantReconciliationSyncHandler<TestSetExecutionsReconciliationHandler, TestSetExecutionsReconciliationArgs>, IBackgroundTaskHandler<TestSetExecutionsReconciliationArgs, OrchestratorBackgroundTask>
    {
        public new const string HandlerName = "OrchestratorTestSetExecutionsReconciliation";

        public TestSetExecutionsReconciliationHandler(
            ILogger<TestSetExecutionsReconciliationHandler> logger,
            IMaintenanceStateCache maintenanceStateCache,
            IOptions<PlatformConfiguration> platformConfiguration,
            IOptions<OrchestratorConfiguration> orchestratorConfiguration) : base(logger, maintenanceStateCache, platformConfiguration, orchestratorConfiguration)
        {
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(TestSetExecutionsReconciliationArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            // TenantId.Value requires the background task to carry a tenant; a null one throws
            // InvalidOperationException.
            return await OnExecuteCallbackAsync(backgroundTask.TenantId.Value, args, ct);
        }

        protected override async Task<BackgroundTaskResult> ReconcileTenantDataAsync(IOrchestratorFacade orchestratorFacade, Guid tenantId, TestSetExecutionsReconciliationArgs args)
        {

            // Services come from the task's execution context rather than from a scope created
            // here.
            var serviceProvider = BackgroundTaskExecutionContext.Current.TaskServices;
            var reconciliationService = serviceProvider.GetRequiredService<IReconciliationService>();
            var tenantSynchronizationStatusService = serviceProvider.GetRequiredService<ITenantSynchronizationStatusService>();
            var testSetExecutionService = serviceProvider.GetRequiredService<ITestSetExecutionService>();

            var reconciliation = await reconciliationService.GetReconciliation(args.ReconciliationId);
            
            // A missing record, or one that belongs to another tenant, ends the task with Ok and
            // nothing is changed.
            if (reconciliation == null || reconciliation.TenantId != tenantId)
            {
                return BackgroundTaskResult.Ok;
            }

            if (!reconciliation.InitializedAt.HasValue)
            {
                reconciliation = await InitializeReconciliation(reconciliation, testSetExecutionService, tenantSynchronizationStatusService, reconciliationService, args.ReconciliationBufferInHours);
            }

            long? lastSuccessfulTestSetExecutionId;

            try
            {
                lastSuccessfulTestSetExecutionId = await orchestratorFacade.ReconcileTestSetExecutionsLockedAsync();
            }
            catch (Exception ex) when (ex.IsDuplicateKeyException() || ex is DbUpdateConcurrencyException)
            {
                // A duplicate key or concurrency conflict from the locked reconciliation is
                // treated as contention, so the task asks to continue rather than fail.
                return BackgroundTaskResult.Continue();
            }

            var tenantStatus = await tenantSynchronizationStatusService.GetSynchronizationStatus();

            // Example: initialized 90 minutes ago with an expiration of 60 minutes gives
            // TotalMinutes 90 > 60, so the reconciliation is finished whatever its progress.
            var executionDuration = DateTime.UtcNow.Subtract(reconciliation.InitializedAt.Value);
            var reconciliationExpired = executionDuration.TotalMinutes > OrchestratorConfiguration.ReconciliationExpirationInMinutes;

            // Besides expiry, it finishes when the first incomplete execution id has reached
            // either the reconciliation's stored execution id or the id last reconciled
            // successfully. For example, a stored id of 500 and a first incomplete id of 512 gives
            // 512 >= 500.
            if (
                reconciliationExpired ||
                (
                    (
                        reconciliation.TestSetExecutionId.HasValue &&
                        tenantStatus.FirstSynchronizationIncompleteTestSetExecutionId >= reconciliation.TestSetExecutionId.GetValueOrDefault())
                        ||
                        (
                            lastSuccessfulTestSetExecutionId.HasValue &&
                            tenantStatus.FirstSynchronizationIncompleteTestSetExecutionId >= lastSuccessfulTestSetExecutionId.GetValueOrDefault()
                        )
                )
            )
            {
                try
                {
                    await reconciliationService.FinishReconciliation(reconciliation);
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency conflict while finishing is retried on a later run only while
                    // the reconciliation has not expired; an expired one ends with Ok even if
                    // finishing failed.
                    if (!reconciliationExpired)
                    {
                        return BackgroundTaskResult.Continue();
                    }
                }

                return BackgroundTaskResult.Ok;
            }

            // Not done yet, so the task runs again after ReconciliationIntervalInSeconds: a value
            // of 30 gives now plus 30 seconds.
            return BackgroundTaskResult.Continue(DateTime.UtcNow.AddSeconds(OrchestratorConfiguration.ReconciliationIntervalInSeconds));
        }

        /// <summary>
        /// Closes the reconciliation by id alone, without the tenant checks that
        /// ReconcileTenantDataAsync makes.
        /// </summary>
        protected override async Task OnInvalidReconciliation(TestSetExecutionsReconciliationArgs args)
        {
            var serviceProvider = BackgroundTaskExecutionContext.Current.TaskServices;
            var reconciliationService = serviceProvider.GetRequiredService<IReconciliationService>();
            await reconciliationService.FinishReconciliation(args.ReconciliationId);
        }

        /// <summary>
        /// Looks up the first incomplete execution before the maintenance start minus the buffer,
        /// where a buffer of 2 gives a TimeSpan of 2 hours. It then invalidates the tenant sync
        /// status back to that execution and marks the reconciliation initialized, all in one new
        /// unit of work. On a concurrency conflict it calls itself again with the same arguments.
        /// </summary>
        private static async Task<ReconciliationDto> InitializeReconciliation(ReconciliationDto reconciliation, ITestSetExecutionService testSetExecutionService, ITenantSynchronizationStatusService tenantSynchronizationStatusService, IReconciliationService reconciliationService, int reconciliationBufferInHours)
        {
            try
            {
                var uowProvider = BackgroundTaskExecutionContext.Current.TaskServices.GetRequiredService<IUnitOfWorkProvider>();
                using var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew);
                var batchExecutionKey = await testSetExecutionService.GetFirstSynchronizationIncompleteTestSetExecutionBefore(reconciliation.MaintenanceStart.Subtract(new TimeSpan(0, reconciliationBufferInHours, 0, 0)));
                await tenantSynchronizationStatusService.InvalidateTenantSynchronizationStatus(batchExecutionKey);
                var updateReconciliation = await reconciliationService.SetReconciliationInitialized(reconciliation.Id);
                await unitOfWork.CompleteAsync();
                return updateReconciliation;
            }
            catch (DbUpdateConcurrencyException)
            {
                return await InitializeReconciliation(reconciliation, testSetExecutionService, tenantSynchronizationStatusService, reconciliationService, reconciliationBufferInHours);
            }
        }
    }
}
