using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Provisioning
{
    /// <summary>
    /// Defines the contract for provisioning a Kibana space for a tenant
    /// </summary>
    public interface IKibanaSpaceProvisioner
    {
        /// <summary>
        /// Creates the log space for the tenant from the given payload.
        /// </summary>
        Task ProvisionKibanaSpace(int tenantId, Dictionary<string, object> payload);
    }
}
