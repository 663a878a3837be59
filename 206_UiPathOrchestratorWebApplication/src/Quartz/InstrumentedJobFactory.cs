using System.Collections.Concurrent;

using Abp.Dependency;

using global::Quartz;
using global::Quartz.Spi;

using Microsoft.ApplicationInsights;

namespace UiPath.Orchestrator.Web.ApplicationInsights.Quartz
{
	public sealed class InstrumentedJobFactory : IJobFactory
	{
		private readonly IIocResolver _resolver;

		private readonly TelemetryClient _telemetry;

		private readonly ConcurrentDictionary<IJob, object> _resolvedJobs = new ConcurrentDictionary<IJob, object>();

		public InstrumentedJobFactory(IIocResolver resolver, TelemetryClient telemetryClient)
		{
			_resolver = resolver;
			_telemetry = telemetryClient;
		}

		public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
		{
			// The resolved job is wrapped so each run is timed and recorded; ReturnJob releases
			// the job through the same resolver.
			var resolved = _resolver.Resolve(bundle.JobDetail.JobType);
			var wrapper = new InstrumentedQuartzJob(resolved as IJob, _telemetry);
			_resolvedJobs[wrapper] = resolved;
			return wrapper;
		}

		public void ReturnJob(IJob job)
		{
			object resolved;
			if (_resolvedJobs.TryRemove(job, out resolved))
			{
				_resolver.Release(resolved);
			}
			else
			{
				_resolver.Release(job);
			}
		}
	}
}
