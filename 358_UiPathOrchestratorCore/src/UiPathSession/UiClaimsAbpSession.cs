using Abp.Configuration.Startup;
using Abp.MultiTenancy;
using Abp.Runtime;
using Abp.Runtime.Session;

namespace UiPath.Orchestrator.Core.UiPathSession
{
    /// <summary>
    /// The session of the current request, read from the caller's claims.
    /// </summary>
    public class UiClaimsAbpSession : ClaimsAbpSession
    {
        public UiClaimsAbpSession(
            IPrincipalAccessor principalAccessor,
            IMultiTenancyConfig multiTenancy,
            ITenantResolver tenantResolver,
            IAmbientScopeProvider<SessionOverride> sessionOverrideScopeProvider)
            : base(principalAccessor, multiTenancy, tenantResolver, sessionOverrideScopeProvider)
        {
        }
    }
}
