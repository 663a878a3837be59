namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// A process chosen for its own cube table, per organization unit.
    /// </summary>
    public class UiPerProcessTablesView
    {
        public string ProcessName { get; set; }

        public long OrganizationUnitId { get; set; }
    }
}
