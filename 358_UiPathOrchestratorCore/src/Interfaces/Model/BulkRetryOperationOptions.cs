namespace UiPath.Orchestrator.Core.Interfaces.Model
{
    /// <summary>
    /// A batched bulk statement that tries a failed batch again on transient errors, up to
    /// RetryCount times in a row.
    /// </summary>
    public class BulkRetryOperationOptions : BulkOperationOptions
    {
        public int RetryCount { get; set; } = 3;
    }
}
