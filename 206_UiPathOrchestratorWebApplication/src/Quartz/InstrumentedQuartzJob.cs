/*
 * Wraps a Quartz job so that each execution is tracked as an Application Insights dependency
 * operation, named from the scheduler name and the job key. The operation type separates system
 * schedulers from user schedulers. Recovery state, fire times, the fire instance id and the gap
 * since the previous fire are attached as properties.
 */
using System.Threading.Tasks;

using global::Quartz;

using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace UiPath.Orchestrator.Web.ApplicationInsights.Quartz
{
	public sealed class InstrumentedQuartzJob : IJob
	{
		public const string SystemJobsType = "Quartz_System";
		public const string UserJobs = "Quartz_User";

		private readonly IJob _inner;
		private readonly TelemetryClient _telemetry;
		
		public InstrumentedQuartzJob(IJob inner, TelemetryClient telemetry)
		{
			_inner = inner;
			_telemetry = telemetry;
		}

		internal IJob Inner => _inner;

		public async Task Execute(IJobExecutionContext context)
		{
			var activity = new System.Diagnostics.Activity($"Quartz/{context.Scheduler.SchedulerName}/{context.JobDetail.Key}");
			activity.SetParentId(System.Guid.NewGuid().ToString());
			// This is seconds between this fire and the previous one, or null when there is no
			// previous fire time. Fires 300.9 seconds apart give 300.
			int? delay = (int?)(context.FireTimeUtc - context.PreviousFireTimeUtc)?.TotalSeconds;

			using (var op = _telemetry.StartOperation<DependencyTelemetry>(activity))
			{
				op.Telemetry.Type = GetTelemetryType(context.Scheduler.SchedulerName);
				op.Telemetry.Properties["Quartz.Recovering"] = context.Recovering.ToString();
				op.Telemetry.Properties["Quartz.SchedulerName"] = context.Scheduler.SchedulerName;
				op.Telemetry.Properties["Quartz.FireInstanceId"] = context.FireInstanceId;
				op.Telemetry.Properties["Quartz.NextFireTime"] = context.NextFireTimeUtc.ToString();
				op.Telemetry.Properties["Quartz.PreviousFireTimeUtc"] = context.PreviousFireTimeUtc.ToString();
				op.Telemetry.Properties["Quartz.Delay"] = delay?.ToString();

				await _inner.Execute(context);

				// Only a job that stores an exception as its result is marked failed. A thrown
				// exception leaves this block before Success is set.
				if (context.Result is System.Exception)
				{
					op.Telemetry.Success = false;
				}
			}
		}

		private string GetTelemetryType(string schedulerName)
		{
			// Any scheduler name containing "System" is treated as a system scheduler; the match
			// is case-sensitive.
			return schedulerName.Contains("System") ? SystemJobsType : UserJobs;
		}
	}
}
