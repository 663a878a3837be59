/*
 * Runs one polling pass over every tenant the tenant service returns, inside a nested telemetry
 * operation. A derived class implements PollTenantDataAsync and calls OnExecuteCallbackAsync to
 * start a pass. Each pass creates one DI scope, and all tenants in the pass share the services
 * resolved from it. For each tenant it first sets the scoped operation context (tenant, account,
 * cancellation token) and only then calls the hook, so the hook reads the current tenant from that
 * context rather than from a parameter. Tenants that are invalid or in maintenance are skipped,
 * using the cached maintenance state as it stands.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Telemetry.Abstractions;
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
    public abstract class BaseTenantPollingSyncService<T>
    {
        private readonly ILogger<T> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Only read through GetMaintenanceState; this class never calls RefreshAsync on it, unlike
        /// the reconciliation handler.
        /// </summary>
        private readonly IMaintenanceStateCache _maintenanceStateCache;
        private readonly Common.Configurations.PlatformConfiguration _platformConfiguration;

        public BaseTenantPollingSyncService(
            ILogger<T> logger,
            IServiceScopeFactory serviceScopeFactory,
            IMaintenanceStateCache maintenanceStateCache,
            IOptions<Common.Configurations.PlatformConfiguration> platformConfiguration)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
            // The options value is captured once, at construction.
            _platformConfiguration = platformConfiguration.Value;
            _maintenanceStateCache = maintenanceStateCache;
        }

        /// <summary>
        /// Returns at once if cancellation was already requested; otherwise it fetches the tenants
        /// and polls each eligible one in turn.
        /// </summary>
        protected async Task OnExecuteCallbackAsync(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                return;
            }

            _logger.LogTrace($"Service {typeof(T).Name} is polling data from Orchestrator");

            // One scope serves the whole pass, including the IUnitOfWorkProvider resolved inside
            // the loop, so scoped services are shared across all tenants of the pass and disposed
            // when the method returns.
            using var scope = _serviceScopeFactory.CreateScope();
            var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
            var orchestratorFacade = scope.ServiceProvider.GetRequiredService<IOrchestratorFacade>();
            var tenantService = scope.ServiceProvider.GetRequiredService<IServiceProxy<ITenantService>>().Service;
            var telemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
            var contextPropertiesProvider = scope.ServiceProvider.GetRequiredService<IContextPropertiesProvider>();
            var aggregatedConfigService = scope.ServiceProvider.GetRequiredService<IAggregatedConfigService>();

            // Built from the runtime type name, so a subclass named OrdersSync produces the
            // operation name "Sync.OrdersSync".
            var operationName = $"Sync.{GetType().Name}";

            // The ambient context is tagged only when it is Application Insights-backed; any other
            // context is left unchanged.
            if (telemetry.CurrentContext is IAppInsightsContext appInsightsContext)
            {
                appInsightsContext.Type = "PollingSync";
            }

            await telemetry.TrackOperationAsync(new OperationOptions { TelemetryScope = TelemetryOperationScope.Nested, OperationName = operationName }, async () =>
            {
                // Tenants are fetched again on every pass, so a newly added tenant is picked up on
                // the next pass.
                var tenants = await tenantService.GetAllTenantsAsync();
                foreach (var tenant in tenants)
                {
                    if (ShouldNotPollTenantData(tenant))
                    {
                        continue;
                    }

                    // Overwritten on each iteration, so telemetry emitted during the hook is
                    // attributed to the tenant being polled.
                    telemetry.CurrentContext.Properties["TenantId"] = tenant.Id.ToString();

                    // The handle is disposed at the end of each loop iteration, which bounds the
                    // tenant-specific context to that one tenant's poll.
                    using var _ = operationContextAccessor.SetScoped(context => context
                            .WithTenant(tenant.Id, tenant.TenantName)
                            .WithAccount(tenant.AccountId, tenant.AccountName)
                            .WithCancellationToken(ct));

                    var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
                    // Each tenant gets its own unit of work. If PollTenantDataAsync throws,
                    // CompleteAsync is skipped, that tenant's work is disposed uncompleted, and
                    // the failure is logged so the remaining tenants are still polled; once the
                    // pass is cancelled the exception ends the loop.
                    using var unitOfWork = uowProvider.Create(TransactionOption.Required);
                    try
                    {
                        await PollTenantDataAsync(orchestratorFacade);

                        await unitOfWork.CompleteAsync();
                    }
                    catch (Exception ex) when (!ct.IsCancellationRequested)
                    {
                        _logger.Log(LogLevel.Error, ex, $"Polling tenant {tenant.Id} failed ({typeof(T).Name})");
                    }
                }
            });
        }

        /// <summary>
        /// Skips a null tenant, a tenant with a default Id, or, when the gateway is enabled, a
        /// tenant without an AccountId; it then skips tenants that the cached state marks as in
        /// maintenance. Example: gateway enabled, Id set and AccountId null gives true with a trace
        /// log.
        /// </summary>
        private bool ShouldNotPollTenantData(TenantDto tenant)
        {
            if (tenant == null || tenant.Id == default || (_platformConfiguration.IsGatewayEnabled() && tenant.AccountId == null))
            {
                // tenant?.Id renders as empty text when the tenant is null.
                _logger.LogTrace($"Skipping tenant synchronization for {tenant?.Id} due to invalid tenant configuration ({typeof(T).Name})");

                return true;
            }

            if (_maintenanceStateCache.GetMaintenanceState().IsInMaintenanceMode(tenant.Id))
            {
                _logger.Log(LogLevel.Warning, $"Maintenance mode: skipping tenant {tenant.Id}");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Called once per eligible tenant with the facade shared by the whole pass; the tenant
        /// comes only from the operation context.
        /// </summary>
        protected abstract Task PollTenantDataAsync(IOrchestratorFacade orchestratorFacade);
    }
}
