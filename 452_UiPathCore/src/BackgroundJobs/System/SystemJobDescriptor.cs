/*
 * Describes a system job for scheduling: a cron expression, a fresh GUID string id and, through
 * the generic subclass, a job type limited to ISystemJob. The non-generic base lets descriptors
 * for different job types sit in one collection.
 */
using System;
using Abp.BackgroundJobs;
using UiPath.Core.BackgroundJobs.Interfaces;

namespace UiPath.Core.BackgroundJobs.System
{
    public abstract class SystemJobDescriptor
    {
        public string Id { get; private set; }

        public string CronTrigger { get; private set; }

        public SystemJobDescriptor(string cronTrigger)
        {
            // The id is new for every instance, so two descriptors with the same type and cron are
            // still distinct.
            Id = Guid.NewGuid().ToString();
            CronTrigger = cronTrigger;
        }

        public abstract Type GetJobType();
    }

    public class SystemJobDescriptor<T> : SystemJobDescriptor where T : ISystemJob
    {
        public SystemJobDescriptor(string cronTrigger)
            : base(cronTrigger)
        {
        }

        public override Type GetJobType()
        {
            return typeof(T);
        }
    }
}
