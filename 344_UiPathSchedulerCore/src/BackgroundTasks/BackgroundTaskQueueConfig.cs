using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Settings of one queue, each with its default; a processor queue acquires and runs tasks.
    /// </summary>
    public class BackgroundTaskQueueConfig : IBackgroundTaskQueueConfig
    {
        private int? _workingQueueSize;
        private int? _acquireBatchSize;

        public BackgroundTaskQueueConfig()
        {
            // Two workers per processor, kept between 4 and 32.
            MaxDOP = Math.Clamp(2 * PlatformHelper.ProcessorCount, 4, 32);
        }

        public BackgroundTaskQueueConfig(Guid serviceInstanceID, string queueName) : this()
        {
            ServiceInstanceID = serviceInstanceID;
            QueueName = queueName;
        }

        public Guid ServiceInstanceID { get; set; } = Guid.NewGuid();
        public bool IsProcessor { get; set; } = true;
        public string QueueName { get; set; } = "BackgroundTasks";
        public int MaxDOP { get; set; }
        public int WorkingQueueSizeFactor { get; set; } = 3;

        /// <summary>
        /// Unless set, follows MaxDOP times WorkingQueueSizeFactor.
        /// </summary>
        public int WorkingQueueSize
        {
            get => _workingQueueSize ?? MaxDOP * WorkingQueueSizeFactor;
            set => _workingQueueSize = value;
        }

        public TimeSpan MinExpectedTaskDuration { get; set; } = TimeSpan.FromMilliseconds(50);
        public TimeSpan AcquireForExecutionInterval { get; set; } = TimeSpan.FromSeconds(5);
        public int RandomizedAcquisitionOffsetDeltaMilliseconds { get; set; }

        /// <summary>
        /// Unless set, follows MaxDOP.
        /// </summary>
        public int AcquireBatchSize
        {
            get => _acquireBatchSize ?? MaxDOP;
            set => _acquireBatchSize = value;
        }

        public TimeSpan AcquireLookAheadPeriod { get; set; } = TimeSpan.FromSeconds(10);
        public TimeSpan AcquiredTimeout { get; set; } = TimeSpan.FromMinutes(3);
        public bool DeduplicationEnabled { get; set; }
        public int? MisfireThresholdSeconds { get; set; }
        public bool ExecutionGuaranteedAfterScheduledTime { get; set; }
        public bool SuppressExecutionContextFlow { get; set; }
        public TimeSpan? TaskCompletionTimeout { get; set; }
        public TimeSpan? TaskCompletionTimeoutWhenHostShutdown { get; set; }
        public bool DisableSchedulesNonConcurrentExecutionCheck { get; set; }
        public bool NonConcurrentScheduleNextOnlyOnCompletingSuccessful { get; set; }
        public TimeSpan RunningTimeout { get; set; } = TimeSpan.FromMinutes(5);
        public TimeSpan RunningReleaseLeaseTimeout { get; set; } = TimeSpan.FromSeconds(30);
        public TimeSpan RecoveryInterval { get; set; } = TimeSpan.FromSeconds(30);
        public int RecoveryBatchSize { get; set; } = 50;
        public TimeSpan RecoveryIntervalOffset { get; set; } = TimeSpan.FromSeconds(1);
        public TimeSpan RetryOffset { get; set; } = TimeSpan.FromMinutes(1);
        public double RetryBase { get; set; } = 2D;
        public int MaxRetries { get; set; } = 12;
        public TimeSpan MaxRetryInterval { get; set; } = TimeSpan.FromHours(1);
        public int? MaxRetryNextFireTime { get; set; }
        public bool TaskDataEnabled { get; set; }
        public bool SetIdAsTaskReferenceEnabled { get; set; }
        public bool TaskFlowsEnabled { get; set; }
        public bool StrictTenancyFiltering { get; set; }
    }
}
