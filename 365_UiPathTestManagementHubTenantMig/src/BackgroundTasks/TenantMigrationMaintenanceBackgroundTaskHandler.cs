/*
 * Moves a tenant into suspended maintenance for a migration and reports the outcome to a callback
 * URL through the GWS service. ExecuteAsync first checks the current maintenance state. It then
 * switches the tenant to Draining and polls the database until no running background tasks remain
 * for that tenant or a time limit passes. Finally it either moves the tenant to Suspended or ends
 * maintenance. Every outcome, including a caught exception, is sent to args.CallbackUrl as a
 * TenantMigrationResponse, while the handler itself returns BackgroundTaskResult.Ok.
 */
using System.Diagnostics;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using UiPath.Scheduler.Core.BackgroundTasks;

using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Helpers;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TenantMigration.BackgroundTasks;

public class TenantMigrationMaintenanceBackgroundTaskHandler : IBackgroundTaskHandler<TenantMigrationMaintenanceBackgroundTaskArgs, TenantMigrationBackgroundTask>
{
	public const string HandlerName = nameof(TenantMigrationMaintenanceBackgroundTaskHandler);

	/// <summary>
	/// Upper bound in seconds for the polling loop, taken as handler timeout minus leeway; for
	/// example 600 and 60 give 540.
	/// </summary>
	private readonly int _waitForRunningBackgroundTaskTimeoutInSeconds;

	/// <summary>
	/// Seconds slept before the first count query; this sleep counts toward the limit above.
	/// </summary>
	private readonly int _waitForRunningBgTasksMandatoryWait;

	private readonly ILogger<TenantMigrationMaintenanceBackgroundTaskHandler> _logger;
	private readonly IMaintenanceService _maintenanceService;
	private readonly IDatabaseTablesProvider _databaseTablesProvider;
	private readonly IGwsService _gwsService;

	public TenantMigrationMaintenanceBackgroundTaskHandler(ILogger<TenantMigrationMaintenanceBackgroundTaskHandler> logger,
		IDatabaseTablesProvider databaseTablesProvider,
		IMaintenanceService maintenanceService,
		IGwsService gwsService,
		IOptions<TenantMigrationConfiguration> configOptions)
	{
		_logger = logger;
		_databaseTablesProvider = databaseTablesProvider;
		_maintenanceService = maintenanceService;
		_gwsService = gwsService;

		var config = configOptions.Value;
		_waitForRunningBgTasksMandatoryWait = config.WaitForRunningBgTasksMandatoryWaitTimeInSeconds;
		_waitForRunningBackgroundTaskTimeoutInSeconds = config.TaskHandlerTimeoutInSeconds - config.TaskHandlerTimeoutLeewayInSeconds;
	}

	public async Task<BackgroundTaskResult> ExecuteAsync(TenantMigrationMaintenanceBackgroundTaskArgs args, TenantMigrationBackgroundTask backgroundTask, CancellationToken ct = default)
	{
		TenantMigrationResponse callbackPayload;
		try
		{
			var dto = await _maintenanceService.GetTenantMaintenanceInfoAsync(args.TenantId);
			// An already suspended tenant is reported successful at once, so a repeated request
			// does not start draining again.
			if (dto.State == MaintenanceState.Suspended)
			{
				await _gwsService.UpdateTenantMigrationStatusOnGwsAsync(args.CallbackUrl, TenantMigrationResponse.Successful());
				return BackgroundTaskResult.Ok;
			}

			// Draining is set before the wait, and Suspended only follows once the running task
			// count reaches zero.
			await _maintenanceService.StartAsync(MaintenanceState.Draining, args.TenantId);

			var waitRes = await WaitForRunningBackgroundTasksToFinishAsync(args.TenantId);
			if (!waitRes.Success)
			{
				// On timeout maintenance is ended rather than left in Draining, and the wait error
				// text goes into the failure payload.
				await _maintenanceService.EndAsync(args.TenantId);
				callbackPayload = TenantMigrationResponse.Failure(waitRes.Error);
			}
			else
			{
				await _maintenanceService.StartAsync(MaintenanceState.Suspended, args.TenantId);
				callbackPayload = TenantMigrationResponse.Successful();
			}

			await _gwsService.UpdateTenantMigrationStatusOnGwsAsync(args.CallbackUrl, callbackPayload);
		}
		catch (Exception e)
		{
			// Any exception from the steps above, including a failed success callback, ends
			// maintenance and sends a failure callback with the exception message; an exception
			// thrown here leaves the handler.
			_logger.LogError(e, "Failed to move to maintenance mode");

			await _maintenanceService.EndAsync(args.TenantId);
			callbackPayload = TenantMigrationResponse.Failure(e.Message);

			await _gwsService.UpdateTenantMigrationStatusOnGwsAsync(args.CallbackUrl, callbackPayload);
		}

		// Ok is returned whether the move succeeded or failed, because the outcome reaches GWS
		// through the callback instead.
		return BackgroundTaskResult.Ok;
	}

	/// <summary>
	/// Fails only when the limit passes while tasks are still counted; after the mandatory delay it
	/// queries, then sleeps 10 seconds between queries.
	/// </summary>
	private async Task<OperationResult> WaitForRunningBackgroundTasksToFinishAsync(Guid tenantId)
	{
		var stopwatch = Stopwatch.StartNew();

		var hasTimedOut = false;

		_logger.LogInformation("Waiting for Running/Acquired Background Tasks to finish for tenant (id={tenantId})", tenantId);

		// Taken before the mandatory delay, so with a 30 second delay and a 540 second limit
		// queries run near 30, 40 and onward to about 550 seconds, where remaining tasks give a
		// timeout.
		var startTimestamp = DateTime.UtcNow;

		await Task.Delay(TimeSpan.FromSeconds(_waitForRunningBgTasksMandatoryWait));

		while (true)
		{
			var runningBgTasksCount = _databaseTablesProvider.GetRunningBackgroundTasksCountForTenant(tenantId);
			if (runningBgTasksCount == 0)
			{
				// all background tasks have finished running
				break;
			}

			var currentTimestamp = DateTime.UtcNow;
			if (currentTimestamp.Subtract(startTimestamp).TotalSeconds > _waitForRunningBackgroundTaskTimeoutInSeconds)
			{
				hasTimedOut = true;
				break;
			}

			// wait some time before running the query again
			await Task.Delay(10000);
		}

		stopwatch.Stop();
		// Includes the mandatory delay and is logged only on the success path.
		var timeElapsed = stopwatch.ElapsedMilliseconds;

		if (hasTimedOut)
		{
			_logger.LogInformation("Running background tasks not finished within time for tenant (id={tenantId})", tenantId);
			return OperationResult.Failure($"Running background tasks not finished within time for tenant (id={tenantId})");
		}

		_logger.LogInformation("Time elapsed while waiting for running tasks to finish (id={tenantId} , (time={timeElapsed})", tenantId, timeElapsed);

		return OperationResult.Successful();
	}
}
