namespace UiPath.Orchestrator.Retention.Queues
{
    /// <summary>
    /// The queues' deletion options: the shared retention options and their defaults.
    /// </summary>
    public class RetentionDeletionOptions : Abstractions.RetentionOptions
    {
    }
}
