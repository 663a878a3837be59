/*
 * Runs one heatmap polling task for a single SAP connection. It opens a scope and unit of work and
 * takes the lock of the SapInitTables synchronizer. If the lock is held, the task is ignored. It
 * then checks in order that the connection exists, that its tenant exists and that its project is
 * not deleted, returning a retryable failure when a check fails. Under tenant maintenance it
 * reschedules itself two minutes later. Otherwise it sets project and tenant on the operation
 * context, refreshes RFC data, records the last sync time and commits.
 */
using FluentMigrator;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

/// <summary>
/// Payload enqueued by the scheduler for each connection.
/// </summary>
public class SapPollingSyncArgs
{
    /// <summary>
    /// Id of the connection to sync; the scheduler also uses it as the task's correlation id.
    /// </summary>
    public Guid ConnectionId { get; set; }

    /// <summary>
    /// Reads the args back from a finished task's result value: the args themselves or their JSON
    /// text; any other value gives args without a connection.
    /// </summary>
    public static SapPollingSyncArgs From(object resultData) => resultData switch
    {
        SapPollingSyncArgs args => args,
        string json => Newtonsoft.Json.JsonConvert.DeserializeObject<SapPollingSyncArgs>(json) ?? new SapPollingSyncArgs(),
        _ => new SapPollingSyncArgs()
    };
}

/// <summary>
/// Registers this handler under HandlerName, the name polling tasks are dispatched to.
/// </summary>
[BackgroundTaskHandler(SapHeatmapDataSyncBackgroundTaskHandler.HandlerName)]
public class SapHeatmapDataSyncBackgroundTaskHandler(
    ILogger<SapHeatmapDataSyncBackgroundTaskHandler> logger,
    ISapConfigurationService sapConfigurationService,
    IOperationContextAccessor operationContextAccessor,
    ISapConnectionService sapConnectionService,
    IServiceScopeFactory serviceScopeFactory) : IBackgroundTaskHandler<SapPollingSyncArgs, SapBackgroundTask>
{
    public const string HandlerName = "SapHeatmapDataPolling";
    private readonly ILogger<SapHeatmapDataSyncBackgroundTaskHandler> _logger = logger;
    private readonly IServiceScopeFactory _serviceScopeFactory = serviceScopeFactory;
    private readonly ISapConfigurationService _sapConfigurationService = sapConfigurationService;
    private readonly ISapConnectionService _sapConnectionService = sapConnectionService;
    private readonly IOperationContextAccessor _operationContextAccessor = operationContextAccessor; 

    public async Task<BackgroundTaskResult> ExecuteAsync(SapPollingSyncArgs args,
        SapBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        // A fresh scope per run, so scoped services and the unit of work are not shared between
        // task executions.
        using var scope = _serviceScopeFactory.CreateScope();
        var scopedServices = scope.ServiceProvider;
        var sapConnectionService = scopedServices.GetRequiredService<ISapConnectionService>();
        var synchronizerFactory = scopedServices.GetRequiredService<ISynchronizerFactory>();
        var uowProvider = scopedServices.GetRequiredService<IUnitOfWorkProvider>();
        using var uow = await uowProvider.BeginUnitOfWorkAsync();

        // Every run uses the same synchronizer name, so they all compete for the same lock.
        var synchronizer = synchronizerFactory.GetSynchronizer(SynchronizerNames.SapInitTables);

        // TryGetLock yields null when the lock cannot be taken; the property pattern binds the
        // non-null handle.
        if (await synchronizer.TryGetLock(ct) is not { } lockAcquired)
        {
            _logger.LogTrace($"Failed to get Lock for Sap sync");
            return BackgroundTaskResult.Ignore(); //If we cannot acquire the lock, ask TM base to skip this task
        }

        try
        {
            // Disposing the handle releases the lock when the try block is left, whether by return
            // or by exception.
            await using var _ = lockAcquired;

            _logger.LogTrace($"Synchronizing sap data");
            var entity = await sapConnectionService.GetSapConnectionAsync(args.ConnectionId);

            if (entity is null)
            {
                _logger.LogTrace("Connection({args.ConnectionId}) doesn't exist.", args.ConnectionId);
                // Marked for retry, so a connection that appears later can still be synced.
                return BackgroundTaskResult.Failed(new NullReferenceException("Connection doesn't exist"), shouldRetry: true);
            }

            var tenantInfoService = scopedServices.GetRequiredService<ITenantInfoService>();
            // TenantId is nullable; if it is null, .Value throws, and the catch below reports a
            // retryable failure.
            var tenantScopeExists = await tenantInfoService.CheckTenantExistsAsync(entity.TenantId.Value);

            if (tenantScopeExists == false)
            {
                _logger.LogWarning("Unknown Tenant: '{TenantId}', skipping for connection={ConnectionId}", entity.TenantId,
                    entity.Id);
                return BackgroundTaskResult.Failed(new CustomNotFoundException($"Tenant '{entity.TenantId}' doesn't exist."),
                    shouldRetry: true);
            }

            var isProjectDeleted = await sapConnectionService.IsConnectorTmProjectDeleted(entity.TmProjectId);
            if (isProjectDeleted)
            {
                _logger.LogTrace("Project(${connection.TmProjectId}) doesn't exist. Connection={args.ConnectionId} ", entity.TmProjectId,args.ConnectionId);
                return BackgroundTaskResult.Failed(new NullReferenceException("Project doesn't exist"), shouldRetry: true);
            }

            var maintenanceStateCache = scopedServices.GetRequiredService<IMaintenanceStateCache>();
            // Maintenance is checked per tenant, so other tenants' connections keep syncing.
            var isMaintenanceMode = maintenanceStateCache.GetMaintenanceState().IsInMaintenanceMode(entity.TenantId);
            if (isMaintenanceMode)
            {
                _logger.LogWarning("Maintenance mode: skipping for connection={connection.TenantId}", entity.TenantId);
                // Reschedules without committing; e.g. at 10:00 UTC the task runs again at 10:02.
                return BackgroundTaskResult.Continue(DateTime.UtcNow.AddMinutes(2));
            }
            
            // Commit happens only after both the RFC refresh and the last-sync update finish
            // without throwing.
            await SyncRfcDataAndUpdateLastSyncTime(entity);
            await uow.CommitAsync();
            return BackgroundTaskResult.Ok;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exception occurred while tying to initialize RFC table of connection");
            // Any unexpected error is returned as retryable instead of propagating to the task
            // system.
            return BackgroundTaskResult.Failed(ex, shouldRetry: true);
        }
    }

    /// <summary>
    /// Context is set first so the configuration call runs under the connection's project and
    /// tenant; the last-sync time is written only if the RFC refresh did not throw.
    /// </summary>
    private async Task SyncRfcDataAndUpdateLastSyncTime(SapConnectionDto connection)
    {
        AddProjectIdAndTenantIdToContext(connection.TmProjectId, connection.TenantId.Value);
        await _sapConfigurationService.CreateOrUpdateRfcDataAsync(connection.Id, connection);
        await _sapConnectionService.UpdateLastSync(connection.Id, DateTime.UtcNow);
    }

    /// <summary>
    /// Changes the context of the constructor-injected accessor rather than one resolved from the
    /// run's scope; tenant is set with a null second argument.
    /// </summary>
    private void AddProjectIdAndTenantIdToContext(Guid projectId, Guid tenantId)
    {
        _operationContextAccessor.OperationContext.WithProject(projectId);
        _operationContextAccessor.OperationContext.WithTenant(tenantId, null);
    }
}
