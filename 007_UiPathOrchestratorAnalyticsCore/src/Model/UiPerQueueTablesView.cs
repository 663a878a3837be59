namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// A queue chosen for its own cube table, per organization unit.
    /// </summary>
    public class UiPerQueueTablesView
    {
        public string QueueName { get; set; }

        public long OrganizationUnitId { get; set; }
    }
}
