using System.Security.Claims;
using Abp.Authorization;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.Model.Authentication
{
    /// <summary>
    /// The outcome of a sign-in: its result type and, when it succeeded, the tenant, the user and
    /// the user's identity.
    /// </summary>
    public class UiLoginResult
    {
        public UiLoginResult(AbpLoginResultType result, UiTenant tenant = null, UiUser user = null, ClaimsIdentity identity = null)
        {
            Result = result;
            Tenant = tenant;
            User = user;
            Identity = identity;
        }

        public AbpLoginResultType Result { get; }

        public UiTenant Tenant { get; }

        public UiUser User { get; }

        public ClaimsIdentity Identity { get; }
    }
}
