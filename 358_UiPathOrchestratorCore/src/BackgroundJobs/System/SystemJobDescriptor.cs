/*
 * Describes a system job of type T by a cron trigger and an optional start delay. Its Id and
 * JobType are derived from T alone.
 */
using System; 

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    public class SystemJobDescriptor<T> : ISystemJobDescriptor
    {
        public SystemJobDescriptor(string cronTrigger, TimeSpan? startDelay = null)
        {
            CronTrigger = cronTrigger;
            StartDelay = startDelay;
        }

        public string Id => SystemJobDescriptor.GetJobId<T>();
        public Type JobType => typeof(T);
        public string CronTrigger { get; }
        public TimeSpan? StartDelay { get; }
    }
}
