/*
 * Reads Orchestrator event messages from the configured event hub and passes each one to the
 * scoped IMessageProcessor under that tenant's operation context. For each message it resolves the
 * tenant through a sync-context cache held on the operation context, fetching it on a miss and
 * caching the result even when no tenant is found. Messages for unknown tenants or tenants in
 * maintenance mode are logged and dropped without error. Otherwise it scopes tenant, account,
 * correlation id and cancellation token onto the operation context and then runs the processor.
 * Consumption is switched on by the StreamingEnabled setting.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Messaging.Abstractions;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices;

public sealed class OrchestratorConsumerService : ConsumerService
{
    private readonly ILogger<OrchestratorConsumerService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IMaintenanceStateCache _maintenanceStateCache;

    /// <summary>
    /// The base consumer is built from the OrchestratorEventHub connection string and consumer id,
    /// so both must be present in configuration.
    /// </summary>
    public OrchestratorConsumerService(
        ILogger<OrchestratorConsumerService> logger,
        IServiceScopeFactory serviceScopeFactory,
        IOptions<OrchestratorConfiguration> orchestratorConfiguration,
        IMaintenanceStateCache maintenanceStateCache,
        IListenerFactory listenerFactory)
        : base(logger, orchestratorConfiguration.Value.OrchestratorEventHub.ConnectionString, orchestratorConfiguration.Value.OrchestratorEventHub.ConsumerId, listenerFactory)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _maintenanceStateCache = maintenanceStateCache;
        // IsEnabled is a getter-only override, so it is fixed from StreamingEnabled when the
        // service is constructed.
        IsEnabled = orchestratorConfiguration.Value.StreamingEnabled;
    }

    protected override bool IsEnabled { get; }

    protected override async Task ProcessMessage(EventWrapper eventWrapper, CancellationToken cancellationToken)
    {
        // Each message gets its own DI scope, shared by the tenant lookup, the operation context
        // and the message processor.
        using var scope = _serviceScopeFactory.CreateScope();
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
        var execSyncContext = operationContextAccessor.OperationContext.GetTenantExecutionSyncContext();

        // find cached value
        if (!execSyncContext.TenantSynchronizationContext.TryGetValue(eventWrapper.TenantKey, out _))
        {
            // fetch uncached tenant
            var tenantService = scope.ServiceProvider
                .GetRequiredService<IServiceProxy<ITenantService>>()
                .Service;
            var uncachedTenant = await tenantService.GetByIdAsync(eventWrapper.TenantKey);
            // A null is stored for an unknown tenant, so a later lookup of that key finds the
            // cache entry and does not query the tenant service again.
            execSyncContext.TenantSynchronizationContext[eventWrapper.TenantKey] =
                uncachedTenant == null
                    ? null
                    : new OrchestratorExecutionSyncContext(uncachedTenant);
        }

        // The indexer cannot miss here because the block above always adds the key when it is
        // absent.
        var tenantSyncContext = execSyncContext.TenantSynchronizationContext[eventWrapper.TenantKey];

        if (tenantSyncContext?.Tenant == null)
        {
            _logger.Log(LogLevel.Information, $"Unknown tenant {eventWrapper.TenantKey}");
            return;
        }

        // The maintenance check runs only for known tenants and drops the message after a warning.
        if (_maintenanceStateCache.GetMaintenanceState().IsInMaintenanceMode(eventWrapper.TenantKey))
        {
            _logger.Log(LogLevel.Warning, $"Maintenance mode: skipping tenant {eventWrapper.TenantKey}");
            return;
        }
        TenantDto tenant = tenantSyncContext.Tenant;
        // The scoped context lasts until the using variable is disposed when the method returns,
        // which covers the processor call below.
        using var operationContextScope = operationContextAccessor.SetScoped(context =>
        {
            context
            .WithTenant(tenant.Id, tenant.TenantName)
            .WithAccount(tenant.AccountId, tenant.AccountName)
            .WithCorrelationId(eventWrapper.CorrelationId == Guid.Empty
                ? Guid.NewGuid()
                : eventWrapper.CorrelationId)
            .WithCancellationToken(cancellationToken);
        });

        var messageProcessor = scope.ServiceProvider.GetRequiredService<IMessageProcessor>();
        await messageProcessor.ProcessMessage(eventWrapper, cancellationToken);
    }
}
