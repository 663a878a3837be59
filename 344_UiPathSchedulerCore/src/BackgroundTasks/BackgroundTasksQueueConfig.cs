/*
 * Holds the tuning values for one background task queue: its identity, sizes, intervals, timeouts
 * and retry settings. The defaults for parallelism, batch size and working queue size are derived
 * from the processor count.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class BackgroundTasksQueueConfig : IBackgroundTasksQueueConfig
    {
        public BackgroundTasksQueueConfig()
        {
            // Twice the processor count, clamped to the range 4 to 32: 1 processor gives 4, 8 give
            // 16, and 24 give 32.
            MaxDOP = 2 * PlatformHelper.ProcessorCount;
            if (MaxDOP < 4)
                MaxDOP = 4;
            if (MaxDOP > 32)
                MaxDOP = 32;

            // Copied once, so setting MaxDOP later does not change AcquireBatchSize.
            AcquireBatchSize = MaxDOP;
        }

        public BackgroundTasksQueueConfig(Guid serviceInstanceID, string queueName) : this()
        {
            ServiceInstanceID = serviceInstanceID;
            QueueName = queueName;
        }

        /// <summary>
        /// A fresh GUID per instance unless the two-argument constructor replaces it after this()
        /// has run.
        /// </summary>
        public Guid ServiceInstanceID { get; set; } = Guid.NewGuid();

        public string QueueName { get; set; } = "BackgroundTasks";

        public int WorkingQueueSizeFactor { get; set; } = 3;

        public TimeSpan MinExpectedTaskDuration { get; set; } = TimeSpan.FromMilliseconds(50);

        public TimeSpan AcquireForExecutionInterval { get; set; } = TimeSpan.FromSeconds(5);

        public TimeSpan AcquireLookAheadPeriod { get; set; } = TimeSpan.FromSeconds(10);

        public TimeSpan AcquiredTimeout { get; set; } = TimeSpan.FromMinutes(3);

        public TimeSpan RunningTimeout { get; set; } = TimeSpan.FromMinutes(5);

        public TimeSpan RunningReleaseLeaseTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public TimeSpan RecoveryInterval { get; set; } = TimeSpan.FromSeconds(30);

        public int RecoveryBatchSize { get; set; } = 50;

        public TimeSpan RecoveryIntervalOffset { get; set; } = TimeSpan.FromSeconds(1);

        public TimeSpan RetryOffset { get; set; } = TimeSpan.FromMinutes(1);

        public double RetryBase { get; set; } = 2D;

        public int MaxRetries { get; set; } = 12;

        public bool MaintenanceModeServiceShouldManageQueueService { get; set; } = true;

        public int MaxDOP
        {
            get;
            set;
        }

        private int? _workingQueueSize;
        /// <summary>
        /// Until it is set explicitly, this follows MaxDOP × WorkingQueueSizeFactor, for example 16
        /// × 3 = 48. An explicit value then overrides both of them.
        /// </summary>
        public int WorkingQueueSize
        {
            get => _workingQueueSize ?? (MaxDOP * WorkingQueueSizeFactor);
            set => _workingQueueSize = value;
        }

        public int AcquireBatchSize
        {
            get;
            set;
        }
    }
}
