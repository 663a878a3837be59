/*
 * Contract keyed by a domain and identifier pair: one method lists tenants as DTOs, the other maps
 * a login to a named tenant and returns a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Web.Services.WindowsTempLogin
{
    public interface IOrchestratorAutoProvisionService
    {
        Task<List<OrchestratorTenantDto>> GetTenantsAsync(string domain, string identifier);
        Task<bool> MapLoginAsync(string domain, string identifier, string tenancyName);
    }
}
