namespace UiPath.Orchestrator.CloudRobots.Model
{
    /// <summary>
    /// The body of a maintenance request: the request under the action parameter's name.
    /// </summary>
    public class HypervisorMaintenanceRequest
    {
        public MaintenanceRequest request { get; set; }
    }
}
