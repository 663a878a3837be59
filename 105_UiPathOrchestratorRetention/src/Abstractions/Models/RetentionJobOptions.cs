using System;

namespace UiPath.Orchestrator.Retention.Abstractions.Models;

/// <summary>
/// Job-wide limits that apply to a whole run rather than to a single write batch.
/// </summary>
public class RetentionJobOptions
{
    /*
    Used to wait for obtaining all data transfer results  
    -------------------------------------------------------------------------------
    Reducing the value may help stabilizing job runs, potentially at the cost of processing
    large amounts of data (timeout value below also needs to be accounted for in this case).
    ------------------------------------------------------------------------------- */
    public TimeSpan TransferTimeout { get; set; } = TimeSpan.FromHours(6);
    /// <summary>
    /// Defaults to eight hours, two more than the six-hour transfer timeout, so keep it above that
    /// value when changing either one.
    /// </summary>
    public TimeSpan ProcessTimeout { get; set; } = TimeSpan.FromHours(8);

    /*
    The number of tenants that are being processed per job iteration. Processing stops and resumes after this number.
    Setting very high will result in large amounts of data being processed, which can have an impact on RAM and Database Cpu.
    Default value is 10000.
    */
    public int TenantBatchSize { get; set; } = 10000;

    /*
    The number of allowed transfer exceptions. If this value is exceeded, the whole process is marked as failed.
    The process itself is not stopped, it finishes normally
    */
    public int TransferExceptionThreshold { get; set; } = 5;
}
