/*
 * Holds an alert's string data with its tenant and account identifiers, all as settable
 * properties.
 */
namespace UiPath.Orchestrator.CloudRobots.Controllers

{
    public class HypervisorAlert
    {
        public string Data { get; set; }
        public string TenantId { get; set; }
        public string AccountId { get; set; }
    }
}
