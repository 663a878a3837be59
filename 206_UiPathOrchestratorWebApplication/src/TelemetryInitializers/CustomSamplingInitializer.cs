/*
 * Sets sampling to 100 percent on dependency telemetry from system Quartz jobs, so those items are
 * kept at full rate. All other telemetry keeps its normal sampling percentage.
 */
using System;

using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

using UiPath.Orchestrator.Web.ApplicationInsights.Quartz;

namespace UiPath.Orchestrator.Web.ApplicationInsights.TelemetryInitializers
{
	public class CustomSamplingInitializer : ITelemetryInitializer
	{
		public void Initialize(ITelemetry telemetry)
		{
			if (telemetry is DependencyTelemetry dependencyTelemetry && dependencyTelemetry.Type == InstrumentedQuartzJob.SystemJobsType)
			{
				((ISupportSampling)telemetry).SamplingPercentage = 100;
			}
		}
	}
}
