/*
 * Read-only settings for one named queue and service instance, grouped as parallelism and
 * acquisition, timeouts, recovery, and retry backoff.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTasksQueueConfig
    {
        Guid ServiceInstanceID { get; }

        string QueueName { get; }

        /// <summary>
        /// The interface sets no range for this or any other value here, so checks belong to
        /// implementations or callers.
        /// </summary>
        int MaxDOP { get; }
        int WorkingQueueSize { get; }
        TimeSpan MinExpectedTaskDuration { get; }
        TimeSpan AcquireForExecutionInterval { get; }
        int AcquireBatchSize { get; }
        TimeSpan AcquireLookAheadPeriod { get; }

        TimeSpan AcquiredTimeout { get; }
        TimeSpan RunningTimeout { get; }
        TimeSpan RunningReleaseLeaseTimeout { get; }

        TimeSpan RecoveryInterval { get; }
        int RecoveryBatchSize { get; }
        TimeSpan RecoveryIntervalOffset { get; }

        /// <summary>
        /// The retry values are only declared here; how they combine into a delay is decided by the
        /// implementation.
        /// </summary>
        TimeSpan RetryOffset { get; }
        double RetryBase { get; }
        int MaxRetries { get; }
    }
}
