/*
 * Reconciles one tenant's test sets with Orchestrator as a background task. ExecuteAsync passes
 * the task's tenant id to the base class's OnExecuteCallbackAsync, which this class supplies with
 * ReconcileTenantDataAsync. That method makes a single locked reconciliation call and returns Ok,
 * so unlike the executions reconciliation no record is read or finished here.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    /// <summary>
    /// Empty, because the reconciliation needs only the tenant taken from the background task.
    /// </summary>
    public class TestSetsReconciliationArgs
    {
    }

    [BackgroundTaskHandler(HandlerName)]
    public class TestSetsReconciliationHandler : BaseTenantReconciliationSyncHandler<TestSetsReconciliationHandler, TestSetsReconciliationArgs>, IBackgroundTaskHandler<TestSetsReconciliationArgs, OrchestratorBackgroundTask>
    {
        public new const string HandlerName = "OrchestratorTestSetsReconciliation";

        public TestSetsReconciliationHandler(
            ILogger<TestSetsReconciliationHandler> logger,
            IMaintenanceStateCache maintenanceStateCache,
            IOptions<PlatformConfiguration> platformConfiguration,
            IOptions<OrchestratorConfiguration> orchestratorConfiguration) : base(logger, maintenanceStateCache, platformConfiguration, orchestratorConfiguration)
        {
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(TestSetsReconciliationArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            // TenantId.Value throws InvalidOperationException when the task has no tenant.
            return await OnExecuteCallbackAsync(backgroundTask.TenantId.Value, args, ct);
        }

        protected override async Task<BackgroundTaskResult> ReconcileTenantDataAsync(IOrchestratorFacade orchestratorFacade, Guid tenantId, TestSetsReconciliationArgs args)
        {
            // Exceptions from the facade propagate, and Ok is returned only after the call
            // finishes.
            await orchestratorFacade.ReconcileTestSetsLockedAsync();
            return BackgroundTaskResult.Ok;
        }
    }


}
