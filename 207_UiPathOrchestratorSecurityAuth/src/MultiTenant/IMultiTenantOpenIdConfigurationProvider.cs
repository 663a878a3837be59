/*
 * Contract for fetching the OpenID Connect discovery configuration for a given authority, and for
 * asking that authority's configuration to be reloaded.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace UiPath.Orchestrator.Security.Auth.MultiTenant
{
    public interface IMultiTenantOpenIdConfigurationProvider
    {
        Task<OpenIdConnectConfiguration> GetConfigurationAsync(string authority, CancellationToken cancellationToken);

        void RequestRefresh(string authority);
    }
}
