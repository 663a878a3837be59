/*
 * Adds Orchestrator connection details to OperationData. TelemetryExtensions fills in the type and
 * authentication method, and passes the organization, tenant and username strings through HashOut.
 */
using UiPath.CommandLine.Core.Telemetry.Data.Operation;

namespace UiPath.CommandLine.Core.Telemetry.Data
{
    public class OrchestratorData : OperationData
    {
        public string OrchestratorType { get; set; }
        public string UiPathOrganizationHash { get; set; }
        public string UiPathTenantHash { get; set; }
        public string UiPathUsername { get; set; }
        public string AuthenticationMethod { get; set; }
        
        public OrchestratorData(string key) : base(key)
        {
        }
    }
}
