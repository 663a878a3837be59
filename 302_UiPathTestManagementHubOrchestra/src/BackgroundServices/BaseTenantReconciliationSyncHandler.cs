/*
 * Reconciles a single tenant on demand as a background task. A derived handler calls
 * OnExecuteCallbackAsync with a tenant id and typed arguments, and implements
 * ReconcileTenantDataAsync. Unlike the polling base, it resolves services from the running
 * background task's provider, loads only the requested tenant, and refreshes the maintenance cache
 * before checking it. Reconciliation is refused while Orchestrator polling is enabled; in that
 * case OnInvalidReconciliation lets subclasses react to the arguments. The hook runs in one unit
 * of work, which is committed after the hook returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    public abstract class BaseTenantReconciliationSyncHandler<T, TArgs>
    {
        /// <summary>
        /// Exposed to subclasses; its PollingEnabled flag decides whether reconciliation runs at
        /// all.
        /// </summary>
        protected readonly OrchestratorConfiguration OrchestratorConfiguration;
        private readonly ILogger<T> _logger;
        private readonly IMaintenanceStateCache _maintenanceStateCache;
        private readonly Common.Configurations.PlatformConfiguration _platformConfiguration;

        protected BaseTenantReconciliationSyncHandler(
            ILogger<T> logger,
            IMaintenanceStateCache maintenanceStateCache,
            IOptions<Common.Configurations.PlatformConfiguration> platformConfiguration,
            IOptions<OrchestratorConfiguration> orchestratorConfiguration)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _platformConfiguration = platformConfiguration.Value;
            OrchestratorConfiguration = orchestratorConfiguration.Value;
            _maintenanceStateCache = maintenanceStateCache;
        }

        /// <summary>
        /// Result by path: cancelled before start gives Continue; polling enabled gives Ok; a
        /// skipped tenant gives Ok; otherwise the result comes from ReconcileTenantDataAsync.
        /// </summary>
        protected async Task<BackgroundTaskResult> OnExecuteCallbackAsync(Guid tenantId, TArgs args, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                // Continue rather than Ok marks a run that did no work because it was cancelled,
                // which sets it apart from the paths that return Ok.
                return BackgroundTaskResult.Continue();
            }


            // Polling and reconciliation are mutually exclusive. With PollingEnabled set, the task
            // ends with Ok without touching the tenant.
            if (OrchestratorConfiguration.PollingEnabled)
            {
                _logger.Log(LogLevel.Warning, $"Cannot poll and reconcile at the same time for tenant: {tenantId}");
                await OnInvalidReconciliation(args);
                return BackgroundTaskResult.Ok;
            }

            _logger.LogTrace($"Service {typeof(T).Name} is polling data from Orchestrator to reconcile tenant {tenantId}");

            // Services come from the executing background task rather than from a scope created
            // here, so their lifetime follows that task.
            var serviceProvider = BackgroundTaskExecutionContext.Current.TaskServices;

            var operationContextAccessor = serviceProvider.GetRequiredService<IOperationContextAccessor>();
            var orchestratorFacade = serviceProvider.GetRequiredService<IOrchestratorFacade>();
            var tenantService = serviceProvider.GetRequiredService<IServiceProxy<ITenantService>>().Service;
            var telemetry = serviceProvider.GetRequiredService<ITmhTelemetry>();
            return await telemetry.TrackOperationAsync(new OperationOptions { TelemetryScope = TelemetryOperationScope.Nested, OperationName = $"Reconcile.{GetType().Name}" }, async () =>
            {
                // A null result is caught by the skip check below, and the task returns Ok.
                var tenant = await tenantService.GetByIdAsync(tenantId);
                if (await ShouldNotReconcileTenantData(tenant))
                {
                    return BackgroundTaskResult.Ok;
                }

                telemetry.CurrentContext.Properties["TenantId"] = tenant.Id.ToString();

                using var _ = operationContextAccessor.SetScoped(context => context
                                               .WithTenant(tenant.Id, tenant.TenantName)
                                               .WithAccount(tenant.AccountId, tenant.AccountName)
                                               .WithCancellationToken(ct));

                // An exception from ReconcileTenantDataAsync skips CompleteAsync and propagates
                // out of the telemetry operation to the caller.
                var uowProvider = serviceProvider.GetRequiredService<IUnitOfWorkProvider>();
                using var unitOfWork = uowProvider.Create(TransactionOption.Required);
                var taskResult = await ReconcileTenantDataAsync(orchestratorFacade, tenantId, args);
                await unitOfWork.CompleteAsync();
                return taskResult;
            });
        }

        /// <summary>
        /// Does nothing by default. Override it to act on the arguments when reconciliation is
        /// refused because polling is enabled.
        /// </summary>
        protected virtual Task OnInvalidReconciliation(TArgs args)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Applies the same validity rules as the polling base, but checks maintenance state only
        /// after a refresh.
        /// </summary>
        private async Task<bool> ShouldNotReconcileTenantData(TenantDto tenant)
        {
            if (tenant == null || tenant.Id == default || (_platformConfiguration.IsGatewayEnabled() && tenant.AccountId == null))
            {
                _logger.LogTrace($"Skipping tenant reconciliation for {tenant?.Id} due to invalid tenant configuration ({typeof(T).Name})");

                return true;
            }

            await _maintenanceStateCache.RefreshAsync(); // we need to refresh because for reconciliation we don't do polling and it's not guaranteed to be in cache

            if (_maintenanceStateCache.GetMaintenanceState().IsInMaintenanceMode(tenant.Id))
            {
                _logger.Log(LogLevel.Warning, $"Maintenance mode: skipping tenant reconciliation {tenant.Id}");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Receives the tenant id explicitly as well as through the operation context; its result
        /// becomes the task's result.
        /// </summary>
        protected abstract Task<BackgroundTaskResult> ReconcileTenantDataAsync(IOrchestratorFacade orchestratorFacade, Guid tenantId, TArgs args);
    }
}
