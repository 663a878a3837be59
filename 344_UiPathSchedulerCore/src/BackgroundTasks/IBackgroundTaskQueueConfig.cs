using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Per-queue settings that control acquisition, timeouts, recovery, retries and features.
    /// </summary>
    public interface IBackgroundTaskQueueConfig
    {
        /// <summary>
        /// The current instance identifier.
        /// </summary>
        Guid ServiceInstanceID { get; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the worker service should execute tasks.
        /// </summary>
        bool IsProcessor { get; set; }

        /// <summary>
        /// Gets or sets the queue name.
        /// </summary>
        string QueueName { get; }

        /// <summary>
        /// Gets or sets a value specifying the maximum degree of parallelism.
        /// </summary>
        int MaxDOP { get; }

        /// <summary>
        /// Gets or sets a value specifying the maximum size of the internal queue storage, which also controls the batch size for an Acquire request.
        /// </summary>
        int WorkingQueueSize { get; }

        /// <summary>
        /// Gets or sets a value indicating the minimum expected task run duration. Will be used to calculate the delegate waiting time before a tasks runs.
        /// </summary>
        TimeSpan MinExpectedTaskDuration { get; }

        /// <summary>
        /// Gets a value specifying how frequent to check the queue for available tasks to acquire for execution.
        /// </summary>
        TimeSpan AcquireForExecutionInterval { get; }

        /// <summary>
        /// Gets a value specifying the delta for adding extra random jitter when determining the next time slot for checking tasks for acquitition.
        /// </summary>
        int RandomizedAcquisitionOffsetDeltaMilliseconds { get; }

        /// <summary>
        /// Gets a value specifying the maximum number of tasks to acquire in a single batch operation
        /// </summary>
        int AcquireBatchSize { get; }

        /// <summary>
        /// Gets a value specifying the future period to look-ahead for tasks when checking for acquisition.
        /// </summary>
        TimeSpan AcquireLookAheadPeriod { get; }

        /// <summary>
        /// Gets a value specifying the time to check for and revert tasks that are found acquired and hung for this amount of time - i.e. This can happen to the in-memory queued tasks that this instance lost track of due to an ungracefully shutdown.
        /// </summary>
        TimeSpan AcquiredTimeout { get; }

        /// <summary>
        /// Gets a value indicating whether deduplication should be enforced when queuing tasks or schedules.
        /// </summary>
        bool DeduplicationEnabled { get; set; }

        /// <summary>
        /// Gets a value specifying after how many seconds a task is considered misfire when acquired, if not processed.
        /// </summary>
        /// <remarks>
        /// When set to null, there is no misfire handling; the misfire handling is optimized based on what is configured for
        /// the optimal interfearence with the task execution.
        /// </remarks>
        int? MisfireThresholdSeconds { get; }

        /// <summary>
        /// Gets a value indicating whether execution should be guaranteed within the interval from its scheduled time to the grace period (see <see cref="AcquiredTimeout"/>).
        /// </summary>
        /// <remarks>
        /// When set to true and the task is deferred or attempted to be re-enqueued, the scheduled execution time will be the same.
        /// When set to false and the task is deferred or attempted to be re-enqueued, the scheduled execution time will be the current UTC date and time.
        ///  </remarks>
        bool ExecutionGuaranteedAfterScheduledTime { get; }

        /// <summary>
        /// Gets a value indicating whether the execution context should be suppressed
        /// </summary>
        bool SuppressExecutionContextFlow { get; }

        /// <summary>
        /// The time in which the task is allowed to complete before its marked as timeout. Do not set this nor <see cref="TaskCompletionTimeoutWhenHostShutdown"/> to lower values than <see cref="AcquisitionTimeout"/>.
        /// </summary>
        TimeSpan? TaskCompletionTimeout { get; }

        /// <summary>
        /// The time in which the task is allowed to complete during a controlled shutdown of the host. Starts counting when host initiates the stop command. Do not set this nor <see cref="TaskCompletionTimeout"/> lower values than <see cref="AcquisitionTimeout"/>.
        /// </summary>
        TimeSpan? TaskCompletionTimeoutWhenHostShutdown { get; }

        /// <summary>
        /// Gets a value indicating whether the service should disable all non-concurrent schedules executions.
        /// </summary>
        bool DisableSchedulesNonConcurrentExecutionCheck { get; set; }

        /// <summary>
        /// Gets a value indicating whether all non-concurrent schedules for next execution should should be triggered only when the previous task has completed successfully.
        /// </summary>
        bool NonConcurrentScheduleNextOnlyOnCompletingSuccessful { get; set; }

        /// <summary>
        /// Gets a value indicating the time to wait before considering the task as timed-out while in running state.
        /// </summary>
        TimeSpan RunningTimeout { get; }

        /// <summary>
        /// Gets a value indicating the amount of time by which the running lease time is extended while in running state.
        /// </summary>
        TimeSpan RunningReleaseLeaseTimeout { get; }

        /// <summary>
        /// Gets a value indicating a fixed period of time after which the recovery of timed-out tasks is re-checked.
        /// </summary>
        TimeSpan RecoveryInterval { get; }

        /// <summary>
        /// Gets a value indicating the maximum number of timed-out tasks to recover in a single batch operation.
        /// </summary>
        int RecoveryBatchSize { get; }

        /// <summary>
        /// Gets a value indicating a fixed delta of time added to the calculated recovery interval.
        /// </summary>
        TimeSpan RecoveryIntervalOffset { get; }

        /// <summary>
        /// Gets a value indicating the retry offset added between retries.
        /// </summary>
        TimeSpan RetryOffset { get; }

        /// <summary>
        /// Gets a value indicating the number to elevate by exponential factor. The numbers would be: RetryBase ^ [0..]
        /// </summary>
        double RetryBase { get; }

        /// <summary>
        /// Gets a value indicating the maximum number of times a task can be retried on errors.
        /// </summary>
        int MaxRetries { get; }

        /// <summary>
        /// Gets a value indicating maximum interval between retries
        /// </summary>
        TimeSpan MaxRetryInterval { get; }

        /// <summary>
        /// The maximum number of retries in which the retry delay is increased exponentially
        /// </summary>
        int? MaxRetryNextFireTime { get; }

        /// <summary>
        /// Gets a value indicating whether the task data persistence is enabled.
        /// </summary>
        bool TaskDataEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the Id should be used as the task reference (<see cref="ITaskIdInfo.UniqueId"/>).
        /// </summary>
        bool SetIdAsTaskReferenceEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the task flows are enabled.
        /// </summary>
        bool TaskFlowsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the task flows are enforcing tenancy filter
        /// </summary>
        bool StrictTenancyFiltering { get; }
    }
}
