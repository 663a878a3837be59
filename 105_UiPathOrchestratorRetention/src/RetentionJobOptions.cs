/*
 * Job-wide retention settings: transfer and process timeouts (six and eight hours), tenant batch
 * size 10000, and exception threshold 5.
 */
using System;

namespace UiPath.Orchestrator.Retention
{
    public class RetentionJobOptions
    {
        public TimeSpan TransferTimeout { get; set; } = TimeSpan.FromHours(6);

        public TimeSpan ProcessTimeout { get; set; } = TimeSpan.FromHours(8);

        public int TenantBatchSize { get; set; } = 10000;

        public int TransferExceptionThreshold { get; set; } = 5;
    }
}
