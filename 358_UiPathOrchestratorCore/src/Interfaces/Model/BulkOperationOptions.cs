namespace UiPath.Orchestrator.Core.Interfaces.Model
{
    /// <summary>
    /// How a bulk statement runs: rows per statement (all at once when null), whether the rows it
    /// touched are audited, and whether their entity change events are raised.
    /// </summary>
    public class BulkOperationOptions
    {
        public BulkOperationOptions()
        {
        }

        public BulkOperationOptions(bool isAudited, int? batchSize = null, bool triggerEvents = false)
        {
            IsAudited = isAudited;
            BatchSize = batchSize;
            TriggerEvents = triggerEvents;
        }

        public int? BatchSize { get; set; }

        public bool IsAudited { get; set; } = true;

        public bool TriggerEvents { get; set; }
    }
}
