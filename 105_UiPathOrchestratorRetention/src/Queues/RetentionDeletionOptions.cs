namespace UiPath.Orchestrator.Retention.Queues
{
    /// <summary>
    /// Holds only a transfer batch size, defaulting to 1000.
    /// </summary>
    public class RetentionDeletionOptions
    {
        public int TransferBatchSize { get; set; } = 1000;
    }
}
