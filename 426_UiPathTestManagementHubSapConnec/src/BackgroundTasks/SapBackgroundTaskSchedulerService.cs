/*
 * Schedules SAP heatmap polling tasks. Inside one DI scope and unit of work, it loads the
 * connections that the SAP service marks for heatmap data pulling. It keeps only those whose Id
 * also matches a core connector of type "Sap", read across all tenants. For each one whose
 * DataSource is "connectSapInstance", it enqueues a delayed
 * SapHeatmapDataSyncBackgroundTaskHandler task, unless tasks already exist under that connection's
 * id. The unit of work is committed only after every connection is handled; any exception is
 * logged and returned as a failed result instead of being thrown.
 */
using FluentMigrator;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;

namespace UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

/// <summary>
/// Carries no data; the scheduler reads its work from stored connections, not from its arguments.
/// </summary>
public class SapTaskSchedulerArgs
{
}

/// <summary>
/// Registers the handler with the background task system under HandlerName.
/// </summary>
[BackgroundTaskHandler(SapBackgroundTaskSchedulerService.HandlerName)]
public class SapBackgroundTaskSchedulerService(
    IBackgroundTaskService<SapBackgroundTask> taskService,
    ILogger<SapBackgroundTaskSchedulerService> logger,
    IServiceScopeFactory serviceScopeFactory,
    IServiceProxy<IConnectorService> connectorService) : IBackgroundTaskHandler<SapTaskSchedulerArgs, SapBackgroundTask>
{
    public const string HandlerName = "SapBackgroundTaskScheduler";
    private readonly IBackgroundTaskService<SapBackgroundTask> _backgroudTaskService = taskService;
    private readonly ILogger<SapBackgroundTaskSchedulerService> _logger = logger;
    private readonly IServiceScopeFactory _serviceScopeFactory = serviceScopeFactory;
    private readonly IServiceProxy<IConnectorService> _connectorService = connectorService;

    public async Task<BackgroundTaskResult> ExecuteAsync(SapTaskSchedulerArgs args,
        SapBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        try
        {
            // Scoped services resolved here live until the method returns and the scope is
            // disposed.
            using var scope = _serviceScopeFactory.CreateScope();
            var sapConnectionService = scope.ServiceProvider.GetRequiredService<ISapConnectionService>();
            var maintenanceStateCache = scope.ServiceProvider.GetRequiredService<IMaintenanceStateCache>();

            var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
            
            // Opened before querying and enqueueing so all of them are committed together at the
            // end; if an exception escapes first, CommitAsync is never reached.
            using var uow = await uowProvider.BeginUnitOfWorkAsync();
            var connectionsForRfcDataPulling = await FindAllConnectionsForRfcDataPullingAsync(scope, sapConnectionService);
            // Connections with any other DataSource get no polling task; an exception for one
            // connection stops the loop for the rest.
            foreach(var entity in connectionsForRfcDataPulling.Where(x => x.DataSource == "connectSapInstance"))
            {
                await CreateOrUpdateRfcDataSyncService(entity, ct);
            }

            await uow.CommitAsync();
            return BackgroundTaskResult.Ok;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception occurred while tying to adding RFC table synchronisation");
            // The failure is returned as a result, so the task system sees it without the
            // exception propagating.
            return BackgroundTaskResult.Failed(e);
        }
    }

    /// <summary>
    /// Uses the connection Id as correlation id, so a check on that id lets repeated scheduler runs
    /// skip connections that already have tasks instead of stacking duplicates.
    /// </summary>
    private async Task CreateOrUpdateRfcDataSyncService(SapConnectionDto entity, CancellationToken ct = default)
    {
        var taskStatus = await _backgroudTaskService.GetTaskCountByCorrelationIdAsync(entity.Id, ct);

        if (!taskStatus.HasNoTasks())
            return;

        // The first poll is delayed by PollingInterval seconds; e.g. 300 schedules it five minutes
        // after now in UTC.
        var nextSchedule = DateTime.UtcNow.AddSeconds(entity.PollingInterval);

        // The task has no retries and a 60-second timeout; its CorrelationId is what the count
        // check above looks up on later runs.
        await _backgroudTaskService.EnqueueAsync<SapHeatmapDataSyncBackgroundTaskHandler>(new SapPollingSyncArgs()
        {
            ConnectionId = entity.Id
        }, new BackgroundTaskOptions
        {
            CorrelationId = entity.Id,
            TenantId = entity.TenantId,
            ScheduledTime = nextSchedule,
            MaxRetries = 0,
            Timeout = TimeSpan.FromSeconds(60),
        }, ct);
    }

    /// <summary>
    /// Returns the intersection by Id, e.g. SAP-schema {A, B} and core {B, C} give {B}; the Where
    /// is lazy and runs when the caller enumerates it.
    /// </summary>
    private async Task<IEnumerable<SapConnectionDto>> FindAllConnectionsForRfcDataPullingAsync(
        IServiceScope scope,
        ISapConnectionService sapConnectionService)
    {
        var connectionsFromSapSchema = await sapConnectionService.GetAllForHeatmapDataPullingAsync();
        var connectionsFromCore = await GetAllConnectionsFromCoreAsync(scope);

        var validSapConnectionIds = connectionsFromCore.Select(x => x.Id).ToHashSet();

        return connectionsFromSapSchema.Where(x => validSapConnectionIds.Contains(x.Id));
    }

    private async Task<IEnumerable<TestManagement.Abstractions.DTOs.ConnectorDto>> GetAllConnectionsFromCoreAsync(
        IServiceScope scope)
    {
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();

        // Tenant filtering is off only inside this using block, so connectors of every tenant are
        // returned; the context is restored after the awaited call completes.
        using (operationContextAccessor.SetScoped(ctx => ctx.WithTenantFilteringDisabled()))
            return await _connectorService.Service.GetAllByTypeAsync("Sap");
    }
}
