using System;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// A system job: its id, the job type that runs, its cron trigger and its delay after start.
    /// </summary>
    public interface ISystemJobDescriptor
    {
        string Id { get; }

        Type JobType { get; }

        string CronTrigger { get; }

        TimeSpan? StartDelay { get; }
    }

    public static class SystemJobDescriptor
    {
        /// <summary>
        /// A system job's id is its job type's name.
        /// </summary>
        public static string GetJobId<T>() => typeof(T).Name;
    }
}
