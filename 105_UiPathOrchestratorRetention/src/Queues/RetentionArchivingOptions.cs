using System;

using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Retention.Queues
{
    public class RetentionArchivingOptions
    {
        /// <summary>
        /// Batch sizes and timeout for the archiving worker; WriteBatchSize caps items per read,
        /// write and delete round.
        /// </summary>
        public int TransferBatchSize { get; set; } = 1000;

        public BackgroundTaskPriority WriteTaskPriority { get; set; } = BackgroundTaskPriority.LowestPriority;

        public int WriteBatchSize { get; set; } = 1000;

        /// <summary>
        /// Also used as the lease extension after each batch, so one batch must finish within it.
        /// </summary>
        public TimeSpan WriteBatchTimeout { get; set; } = TimeSpan.FromMinutes(5);

        // By default, we don't want to retry the task, because there's the risk of dupplicated audit records
        public int WriteTaskRetries { get; set; }
    }
}
