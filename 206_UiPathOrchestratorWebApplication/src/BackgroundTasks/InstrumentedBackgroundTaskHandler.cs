/*
 * Wraps a background task handler so that each run is tracked as an Application Insights
 * dependency operation of type BackgroundTasks, named from the handler name and task id. The
 * operation is tagged with tenant, user, correlation, retry count, acquiring instance and delay,
 * and then the inner handler runs inside it. The operation's success flag follows the returned
 * result.
 */
using System.Threading;
using System.Threading.Tasks;

using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Web.ApplicationInsights.BackgroundTasks
{
	public sealed class InstrumentedBackgroundTaskHandler<THandler, TArgs, TTaskInfo>
		: IBackgroundTaskHandler<TArgs, TTaskInfo>
		where THandler : class, IBackgroundTaskHandler<TArgs, TTaskInfo>
		where TTaskInfo : IBackgroundTaskRuntimeInfo
	{
		public const string BackgroundTasks = "BackgroundTasks";

		private readonly THandler _inner;
		private readonly TelemetryClient _telemetry;

		public InstrumentedBackgroundTaskHandler(THandler inner, TelemetryClient telemetry)
		{
			_inner = inner;
			_telemetry = telemetry;
		}

		public async Task<BackgroundTaskResult> ExecuteAsync(TArgs args, TTaskInfo backgroundTask, CancellationToken ct = default)
		{
			var result = (BackgroundTaskResult)null;

			var taskHandlerName = new BackgroundTaskHandlerName<THandler>().Name;
			var activity = new System.Diagnostics.Activity($"BackgroundTasks/{taskHandlerName}/{backgroundTask.Id}");
			// A fresh random parent id stops the operation from nesting under whatever activity is
			// current, so each run starts its own trace.
			activity.SetParentId(System.Guid.NewGuid().ToString());
			// This is whole seconds since the scheduled time, truncated by the cast: a task
			// scheduled 90.7 seconds ago gives 90, and a schedule in the future gives a negative
			// value.
			int delay = (int)((System.DateTime.UtcNow - backgroundTask.ScheduledTime).TotalSeconds);

			using (var op = _telemetry.StartOperation<DependencyTelemetry>(activity))
			{
				op.Telemetry.Type = BackgroundTasks;
				op.Telemetry.Properties["BackgroundTasks.TenantId"] = backgroundTask.TenantKey?.ToString();
				op.Telemetry.Properties["BackgroundTasks.UserId"] = backgroundTask.UserKey?.ToString();
				op.Telemetry.Properties["BackgroundTasks.CorrelationId"] = backgroundTask.CorrelationId?.ToString();
				op.Telemetry.Properties["BackgroundTasks.RetryCount"] = backgroundTask.RetryCount.ToString();
				op.Telemetry.Properties["BackgroundTasks.ServiceInstanceId"] = backgroundTask.AcquiredBy?.ToString();
				op.Telemetry.Properties["BackgroundTasks.Delay"] = delay.ToString();

				try
				{
					result = await _inner.ExecuteAsync(args, backgroundTask, ct);
				}
				catch (System.Exception ex)
				{
					// The caller gets a faulted result instead of the exception. Whether the token
					// had requested cancellation is passed along with it.
					result = BackgroundTaskResult.Faulted(ex, ct.IsCancellationRequested, true);
				}

				op.Telemetry.Success = result.IsCompletedSuccessfully;
			}

			return result;
		}
	}
}
