/*
 * Supplies a settable IJobExecutionContext for calling a job's Execute outside the scheduler, as
 * RunSystemJobAsync does with only JobDetail filled in. Every property is a plain auto-property
 * left at its default unless set. Put discards what it is given and Get always returns null, so
 * nothing stored through the context survives.
 */
using Quartz;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace UiPath.Orchestrator.Scheduling.Jobs
{
    [ExcludeFromCodeCoverage]
    internal class SyncJobExecutionContext : IJobExecutionContext
    {
        public IJobDetail JobDetail { get; set; }

        public IScheduler Scheduler { get; set; }

        public ITrigger Trigger { get; set; }

        public ICalendar Calendar { get; set; }

        public bool Recovering { get; set; }

        public TriggerKey RecoveringTriggerKey { get; set; }

        public int RefireCount { get; set; }

        public JobDataMap MergedJobDataMap { get; set; }

        public IJob JobInstance { get; set; }

        public DateTimeOffset FireTimeUtc { get; set; }

        public DateTimeOffset? ScheduledFireTimeUtc { get; set; }

        public DateTimeOffset? PreviousFireTimeUtc { get; set; }

        public DateTimeOffset? NextFireTimeUtc { get; set; }

        public string FireInstanceId { get; set; }

        public object Result { get; set; }

        public TimeSpan JobRunTime { get; set; }

        public CancellationToken CancellationToken { get; set; }

        public void Put(object key, object objectValue) { }

        public object Get(object key) { return null; }
    }
}
