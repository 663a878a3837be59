/*
 * Runs one requirements polling pass for a single Redmine connection and returns a result that
 * tells the scheduler whether to retry, continue later or finish. Each run opens its own service
 * scope, begins a background-context unit of work, then waits on a named lock so that only one
 * polling pass proceeds at a time. Inside the lock it checks that the connection, tenant and
 * project exist, that the tenant is not in maintenance and that tracker IDs are configured. It
 * then pulls issues created or updated since the last poll, stores them, and records the new poll
 * time. Any exception is sent to telemetry and rethrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

/// <summary>
/// This background task handler will sync with <see cref="RedmineConnectionDto"/>
///
/// This background tasks is used for pulling new <see cref="RedmineRequirementDto"/>
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class RedmineRequirementsSyncBackgroundTaskHandler
    : IBackgroundTaskHandler<RedminePollingSyncArgs, RedmineBackgroundTask>
{
    /// <summary>
    /// Name under which the scheduler finds this handler, through the attribute on the class.
    /// </summary>
    public const string HandlerName = "RedmineRequirementsPolling";

    private readonly ILogger<RedmineRequirementsSyncBackgroundTaskHandler> _logger;
    private readonly IRedmineApiClientFactory _redmineApiClientFactory;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    /// <summary>
    /// Each dependency is checked for null, so a missing registration fails at construction and not
    /// midway through a run.
    /// </summary>
    public RedmineRequirementsSyncBackgroundTaskHandler(ILogger<RedmineRequirementsSyncBackgroundTaskHandler> logger,
        IRedmineApiClientFactory redmineApiClientFactory, IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _redmineApiClientFactory = redmineApiClientFactory ?? throw new ArgumentNullException(nameof(redmineApiClientFactory));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    /// <summary>
    /// Returns early with a result for each precondition that fails; scope, unit of work and lock
    /// are disposed on every return and throw path by their using statements.
    /// </summary>
    public async Task<BackgroundTaskResult> ExecuteAsync(RedminePollingSyncArgs args, RedmineBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        // Set on every path that reaches a return.
        BackgroundTaskResult backgroundTaskResult;

        //use own scope per background task handler
        using IServiceScope serviceScope = _serviceScopeFactory.CreateScope();
        var transactionProvider = serviceScope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
        using (IUnitOfWork tx = transactionProvider.BeginTransaction(useBackgroundContext: true)) //we use the context for the background worker
        {
            var synchronizerFactory = serviceScope.ServiceProvider.GetRequiredService<ISynchronizerFactory>();
            var synchronizer = synchronizerFactory.CreateBackgroundSynchronizer();

            //The background task is only executed by only one process at a time
            await using ISynchronizer syncHandle = await synchronizer.WaitAsync("redmine-requirements-polling");

            try
            {
                var redmineConnectionService = serviceScope.ServiceProvider.GetRequiredService<IRedmineConnectionService>();
                RedmineConnectionDto? connection = await redmineConnectionService.GetRedmineConnectionAsync(args.ConnectionId);
                if(connection == null)
                {
                    _logger.LogTrace($"Connection({args.ConnectionId}) doesn't exist.");
                    // A missing connection is reported as a failure with retryLater, not thrown.
                    backgroundTaskResult = BackgroundTaskResult.Failed(new NullReferenceException("Connection doesn't exist"), retryLater: true);
                    return backgroundTaskResult;
                }

                var tenantInfoService = serviceScope.ServiceProvider.GetRequiredService<ITenantInfoService>();
                var tenantExist = await tenantInfoService.CheckTenantExistsAsync(connection.TenantId!.Value);

                if (!tenantExist)
                {
                    _logger.LogWarning("Unknown Tenant: '{TenantId}', skipping for connection={ConnectionId}", connection.TenantId, connection.Id);
                    backgroundTaskResult = BackgroundTaskResult.Failed(new CustomNotFoundException($"Tenant '{connection.TenantId}' doesn't exist."), retryLater: true);
                    return backgroundTaskResult;
                }

                // Looked up by the connection's TM project ID, not the connection ID.
                var isDeleted = await redmineConnectionService.IsConnectorTmProjectDeleted(connection.TmProjectId);
                if (isDeleted)
                {
                    _logger.LogTrace($"Project({connection.TmProjectId}) doesn't exist. Connection={args.ConnectionId} ");
                    backgroundTaskResult = BackgroundTaskResult.Failed(new NullReferenceException("Project doesn't exist"), retryLater: true);
                    return backgroundTaskResult;
                }

                var maintenanceState = serviceScope.ServiceProvider.GetRequiredService<IMaintenanceStateCache>();
                // In maintenance the task is postponed with Continue instead of Failed, and runs
                // again two minutes from now.
                if (maintenanceState.GetMaintenanceState().IsInMaintenanceMode(connection.TenantId))
                {
                    _logger.LogWarning("Maintenance mode: skipping for connection={TenantId}", connection.TenantId);
                    backgroundTaskResult = BackgroundTaskResult.Continue(executeAfter: DateTime.UtcNow.AddMinutes(2));
                    return backgroundTaskResult;
                }

                var mapper = serviceScope.ServiceProvider.GetRequiredService<IMapper>();
                var redmineConfiguration = mapper.Map<RedmineConfiguration>(connection);
                var redminePolling = mapper.Map<RedminePollingConfigurationDto>(connection);
                // Keeps only positive tracker IDs; for example IDs 0, 3 and 5 give [3, 5].
                var trackerIds = redminePolling.RequirementType.Where(x=>x.Id > 0).Select(x => x.Id).ToArray();
                // With no usable tracker the Redmine queries would have nothing to filter on, so
                // the run fails with retryLater.
                if (!trackerIds.Any())
                {
                    backgroundTaskResult = BackgroundTaskResult.Failed(new NullReferenceException("RequirementType is empty or none"), retryLater: true);
                    return backgroundTaskResult;
                }

                var redmineRequirementService = serviceScope.ServiceProvider.GetRequiredService<IRedmineRequirementService>();
                await SyncRequirementsAndUpdateLastSyncTime(connection, redmineConfiguration, redmineRequirementService, redmineConnectionService, redminePolling, trackerIds, ct);
                // Reached only after the sync and the last-sync update have both completed without
                // throwing.
                backgroundTaskResult = BackgroundTaskResult.Ok;
            }
            catch (Exception e)
            {
                // The telemetry service is resolved only on failure, from the same scope; the
                // exception is then rethrown unchanged.
                var telemetry = serviceScope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
                telemetry.LogSyncException(e, "RedmineRequirementsSyncBackgroundTaskHandler");
                throw;
            }
        }

        return backgroundTaskResult;
    }

    /// <summary>
    /// Fetches issues of the given trackers in two passes, first created-after and then
    /// updated-after the same start time, and hands each one to the requirement service with the
    /// connection token. Stores the new poll time only after both passes finish, so a pass that
    /// throws leaves the old time in place and the next run repeats the window.
    /// </summary>
    private async Task SyncRequirementsAndUpdateLastSyncTime(RedmineConnectionDto connection, RedmineConfiguration redmineConfiguration,
        IRedmineRequirementService redmineRequirementService, IRedmineConnectionService redmineConnectionService, RedminePollingConfigurationDto redminePolling, int[] trackerIds, CancellationToken ct = default)
    {                                       
        // initialize the Redmine API client with the connection settings
        var apiClient = _redmineApiClientFactory.CreateRedmineApiClient(redmineConfiguration);

        // fetch the requirements from the Redmine API
        var lastSync = redminePolling.LastRequirementsPolling ?? DateTime.UtcNow.AddSeconds(-redminePolling.PollingInterval);
        // Taken before the queries run, so issues that change while they run fall inside the next
        // run's window.
        var newLastSync = DateTime.UtcNow;
        var requirements = await apiClient.GetRedmineIssuesByProjectIdAndTrackerIdsAndCreatedAfterAsync(redminePolling.ProjectId, trackerIds, lastSync);
        await foreach (var requirement in requirements.WithCancellation(ct))
        {
            // Both passes use create-or-update, so an issue that is both created and updated in
            // the window is handed over twice without a separate duplicate check.
            await redmineRequirementService.CreateOrUpdateRedmineRequirementAsync(connection.Token, requirement);
        }
        // Reuses the variable for the second query; the first sequence has been fully read by
        // then.
        requirements = await apiClient.GetRedmineIssuesByProjectIdAndTrackerIdsAndUpdatedAfterAsync(redminePolling.ProjectId, trackerIds, lastSync);
        await foreach (var requirement in requirements.WithCancellation(ct))
        {
            await redmineRequirementService.CreateOrUpdateRedmineRequirementAsync(connection.Token, requirement);
        }

        // Saved as the start of the next run's window.
        await redmineConnectionService.UpdateLastSync(connection.Id, newLastSync);
    }
}
