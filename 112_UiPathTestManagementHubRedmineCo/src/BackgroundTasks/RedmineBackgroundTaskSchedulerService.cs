/*
 * Queues a polling sync task for each Redmine connection that should pull requirements, across all
 * tenants. ExecuteAsync takes the connections stored for requirement pulling and keeps those whose
 * ids also appear among the core's Redmine connectors. It then drops connections with no positive
 * requirement type id. For each connection left, it sets the tenant and connection on the shared
 * operation context, tags telemetry and enqueues a RedmineRequirementsSyncBackgroundTaskHandler
 * task. No task is enqueued when one already exists under that connection id. Tenant state and
 * caches are reset afterwards, whether or not the scan succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;

namespace UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class RedmineBackgroundTaskSchedulerService : IBackgroundTaskHandler<RedmineTaskSchedulerArgs, RedmineBackgroundTask>
{
    private const string HandlerName = "RedmineBackgroundTaskScheduler";

    private readonly IBackgroundTaskService<RedmineBackgroundTask> _taskService;
    private readonly ILogger<RedmineBackgroundTaskSchedulerService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IServiceProxy<IConnectorService> _connectorService;

    public RedmineBackgroundTaskSchedulerService(IBackgroundTaskService<RedmineBackgroundTask> taskService,
        ILogger<RedmineBackgroundTaskSchedulerService> logger, IServiceScopeFactory serviceScopeFactory, IServiceProxy<IConnectorService> connectorService)
    {
        _taskService = taskService;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _connectorService = connectorService;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(RedmineTaskSchedulerArgs args, RedmineBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        // One scope serves the whole scan, so the operation context accessor taken here is shared
        // by every iteration and by the cleanup in finally.
        using var scope = _serviceScopeFactory.CreateScope();
        var connectionService = scope.ServiceProvider.GetRequiredService<IRedmineConnectionService>();
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
        var maintenanceStateCache = scope.ServiceProvider.GetRequiredService<IMaintenanceStateCache>();
        var unitOfWorkProvider = scope.ServiceProvider.GetRequiredService<UiPath.Scheduler.Core.Transactions.IUnitOfWorkProvider>();
        var tenantInfoService = scope.ServiceProvider.GetRequiredService<UiPath.TestManagementHub.WebApiCommon.Service.ITenantInfoService>();

        // The unit of work is committed only after every connection is handled; an exception
        // anywhere in the loop skips the commit.
        using var uow = unitOfWorkProvider.Create();
        
        IEnumerable<RedmineConnectionDto> connectionsFromRedmineSchema;
        IEnumerable<RedmineConnectionDto> connectionsToConsider;
        IEnumerator<RedmineConnectionDto> enumerator;
        RedmineConnectionDto connection;
        
        // The exception is held instead of rethrown at once, so the finally block resets tenant
        // state before it is logged and rethrown.
        Exception caughtException = null;
        try
        {
            connectionsFromRedmineSchema = await FindAllConnectionsForRequirementPullingAsync(connectionService);

            // This filter is deferred. A connection passes if any of its requirement types has a
            // positive id: ids {0, 7} pass, while {0} or an empty list do not.
            connectionsToConsider = connectionsFromRedmineSchema.Where(x => x.RequirementType.Any(r => r.Id > 0));

            enumerator = connectionsToConsider.GetEnumerator();
            while (enumerator.MoveNext())
            {
                connection = enumerator.Current;
                
                // Each iteration overwrites the tenant and connection, so the enqueue below runs
                // under that connection's tenant. The nullable TenantId cast throws when it is
                // null, which ends the scan through the catch.
                operationContextAccessor.OperationContext = operationContextAccessor.OperationContext
                    .WithTenantId((Guid)connection.TenantId)
                    .WithConnectionId(connection.Id);

                // A new scope for each connection keeps these telemetry dimensions from carrying
                // into the next connection; it is disposed at the end of each iteration.
                using var connectionScope = _serviceScopeFactory.CreateScope();
                var telemetry = connectionScope.ServiceProvider.GetRequiredService<UiPath.TestManagementHub.WebApiCommon.Telemetry.ITmhTelemetry>();

                telemetry.AddCustomDimension("RedmineConnectionId", connection.Id.ToString());
                telemetry.AddCustomDimension("RedmineConnectionName", connection.Name);
                
                await CreateOrUpdateRequirementsSyncService(connection, ct);
            }
            
            await uow.CommitAsync(CancellationToken.None);
        }
        catch (Exception exc)
        {
            caughtException = exc;
        }
        finally
        {
            // Clears the tenant left by the last iteration, along with cached tenant and
            // maintenance data, so later work does not run under it.
            operationContextAccessor.OperationContext = operationContextAccessor.OperationContext.WithTenantId(null);
            tenantInfoService.ClearCurrentTenantInfo();
            maintenanceStateCache.ResetCache();
        }

        if (caughtException is not null)
        {
            _logger.LogError(caughtException, "RedmineBackgroundTaskSchedulerService aborted while enumerating connections.");
            throw caughtException;
        }

        return BackgroundTaskResult.Ok;
    }

    private async Task CreateOrUpdateRequirementsSyncService(RedmineConnectionDto entity, CancellationToken ct = default)
    {
        // The correlation id is the connection id, so this count is per connection.
        var taskStatus = await _taskService.GetTaskCountByCorrelationIdAsync(entity.Id, ct);

        // Do not add if task already exists
        if(!taskStatus.HasNoTasks())
            return;

        // PollingInterval is taken as seconds: 300 schedules the sync five minutes after the
        // current UTC time.
        var nextSchedule = DateTime.UtcNow.AddSeconds(entity.PollingInterval);
        
        var connectorSyncArgs = new RedminePollingSyncArgs
        {
            ConnectionId = entity.Id,
        };

        // The sync runs once, with no retries and a 60 second timeout, and carries the
        // connection's tenant id.
        var options = new BackgroundTaskOptions
        {
            CorrelationId = entity.Id,
            TenantId = entity.TenantId,
            ScheduledTime = nextSchedule,
            MaxRetries = 0,
            Timeout = TimeSpan.FromSeconds(60)
        };
        
        await _taskService.EnqueueAsync<RedmineRequirementsSyncBackgroundTaskHandler>(connectorSyncArgs, options, ct);
    }

    /// <summary>
    /// Intersects the stored connections with the core's connector ids. The id set is built
    /// eagerly, but the returned filter runs only when enumerated.
    /// </summary>
    private async Task<IEnumerable<RedmineConnectionDto>> FindAllConnectionsForRequirementPullingAsync(IRedmineConnectionService redmineConnectionService)
    {
        var connectionsFromRedmineSchema = await redmineConnectionService.GetAllForRequirementPullingAsync();

        var connectionsFromCore = await GetAllConnectionsFromCoreAsync();

        var validRedmineConnectionIds = connectionsFromCore.Select(x => x.Id).ToHashSet();

        return connectionsFromRedmineSchema.Where(x => validRedmineConnectionIds.Contains(x.Id));
    }

    /// <summary>
    /// Tenant filtering is off only inside the using block, so Redmine connectors of every tenant
    /// are returned.
    /// </summary>
    private async Task<IEnumerable<UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.ConnectorDto>> GetAllConnectionsFromCoreAsync()
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();

        using (operationContextAccessor.SetScoped(ctx => ctx.WithTenantFilteringDisabled()))
        {
            // The query is awaited, so the scope above stays alive until it completes.
            return await _connectorService.Service.GetAllByTypeAsync("Redmine");
        }
    }
}
