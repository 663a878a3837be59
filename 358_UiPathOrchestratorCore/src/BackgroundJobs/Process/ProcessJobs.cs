// The scheduled start and stop of a process, under the type names that the scheduler's stored job
// data names. Starting and stopping jobs belongs to the application layer's jobs manager, which
// is not in the sources: this assembly only gives the stored job data its types (the scheduler
// data migration maps the older type names to these). Run here, they say so.
using System;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.BackgroundJobs.Process
{
    public class StartProcessJob : AsyncBackgroundJob<StartProcessJobArgs>
    {
        public override Task<BackgroundJobAction> ExecuteAsync(StartProcessJobArgs args) =>
            throw new NotSupportedException("Starting a process's jobs needs the jobs manager of the application layer.");

        protected override Task<int?> ResolveTenantId(StartProcessJobArgs args) => Task.FromResult<int?>(null);
    }

    public class StopProcessJob : AsyncBackgroundJob<StopProcessJobArgs>
    {
        public override Task<BackgroundJobAction> ExecuteAsync(StopProcessJobArgs args) =>
            throw new NotSupportedException("Stopping a job needs the jobs manager of the application layer.");

        protected override Task<int?> ResolveTenantId(StopProcessJobArgs args) => Task.FromResult<int?>(null);
    }
}
