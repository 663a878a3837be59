using IdentityServer4.Configuration;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;

namespace UiPath.IdentityServer.MultiTenant.Identity.Identity
{
    /// <summary>
    /// The token creation service that the identity core registers in place of the default one;
    /// tokens are created and signed with the server's key material as the default service does.
    /// </summary>
    public class UiPathTokenCreationService : DefaultTokenCreationService
    {
        public UiPathTokenCreationService(ISystemClock clock, IKeyMaterialService keys, IdentityServerOptions options, ILogger<DefaultTokenCreationService> logger)
            : base(clock, keys, options, logger)
        {
        }
    }
}
