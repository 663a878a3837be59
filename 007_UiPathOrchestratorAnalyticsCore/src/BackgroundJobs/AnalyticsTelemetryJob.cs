/*
 * A scheduled system job that, on every run, hands off to the telemetry manager to gather Sisense
 * telemetry and emit it. The job keeps no state of its own, and no setting or license check stands
 * in front of it.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Core.BackgroundJobs.System;

namespace UiPath.Orchestrator.Analytics.Core.BackgroundJobs
{
    public class AnalyticsTelemetryJob : BaseSystemJob, ITransientDependency
    {
        private readonly IAnalyticsTelemetryManager _analyticsTelemetryManager;

        public AnalyticsTelemetryJob(IAnalyticsTelemetryManager analyticsTelemetryManager)
        {
            _analyticsTelemetryManager = analyticsTelemetryManager;
        }

        protected override async Task ExecuteInternalAsync()
        {
            await _analyticsTelemetryManager.CollectAndEmitSisenseTelemetryAsync();
        }
    }
}
