using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Timing;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// Records, each hour, the licences that every tenant holds by robot type, stamped with the
    /// hour (a run again within the hour adds nothing).
    /// </summary>
    public class AggregateLicenseUsageStatsJob : BaseSystemJob, ITransientDependency
    {
        public IRobotLicenseStatsRepository RobotLicenseStats { get; set; }

        protected override async Task ExecuteInternalAsync()
        {
            using (var unitOfWork = UnitOfWorkManager.Begin())
            {
                var recorded = await RobotLicenseStats.AggregateAsync(Clock.Now.Truncate(TimeSpan.TicksPerHour));
                await unitOfWork.CompleteAsync();
                Logger.Debug($"{recorded} licence usage statistics rows recorded.");
            }
        }
    }
}
