using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Retention.Abstractions;

/// <summary>
/// Shared batching, retry and timeout settings for the write side of a retention job; the archiving
/// and deletion options inherit them.
/// </summary>
public class RetentionOptions
{
    /// <summary>
    /// Has no initializer, so it stays 0 unless configuration sets it.
    /// </summary>
    public int WriteTaskRetries { get; set; }
    //The maximum number of records stored in a sql data reader when transferring data
    public int TransferBatchSize { get; set; } = 1000;

    // Maximum number of entities passed to UiPath.Storage when writing
    public int WriteBatchSize { get; set; } = 1000;

    //How long to wait for the write task to complete all data transfers
    public TimeSpan WriteBatchTimeout { get; set; } = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Defaults to VeryLow so the write task yields to other background work.
    /// </summary>
    public BackgroundTaskPriority WriteTaskPriority { get; set; } = BackgroundTaskPriority.VeryLow;
}
