using Abp.Quartz.Configuration;
using Quartz;

namespace UiPath.Orchestrator.Scheduling.Configuration
{
    /// <summary>
    /// Adds a separate scheduler for system jobs alongside the ABP default scheduler.
    /// </summary>
    public interface IUiPathAbpQuartzConfiguration : IAbpQuartzConfiguration
    {
        /// <summary>
        /// Gets a scheduler for system jobs.
        /// </summary>
        IScheduler SystemScheduler { get; }
    }
}
