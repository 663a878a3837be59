/*
 * A Quartz job factory that resolves each fired job's type through the IoC resolver and wraps the
 * result with the telemetry client, so Quartz only runs instrumented jobs.
 */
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

		public InstrumentedJobFactory(IIocResolver resolver, TelemetryClient telemetryClient)
		{
			_resolver = resolver;
			_telemetry = telemetryClient;
		}

		public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
		{
			// If the resolved object is not an IJob, the as-cast yields null and the wrapper holds
			// a null inner job.
			return new InstrumentedQuartzJob(_resolver.Resolve(bundle.JobDetail.JobType) as IJob, _telemetry);
		}

		public void ReturnJob(IJob job)
		{
			// The resolver handed out the wrapped job, so that is the instance it releases.
			_resolver.Release(job is InstrumentedQuartzJob instrumented ? instrumented.Inner : job);
		}
	}
}
