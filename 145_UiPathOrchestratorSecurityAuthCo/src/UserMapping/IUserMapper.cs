using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;

namespace UiPath.Orchestrator.Security.Auth.Common.UserMapping
{
    /// <summary>
    /// The outcome of mapping an external login to a user of a tenant.
    /// </summary>
    public enum ExternalLoginResult
    {
        NotMapped,
        Provisioned,
    }

    /// <summary>
    /// Maps an external login that no user holds yet: the tenants it may belong to, and the user
    /// it is given in one of them.
    /// </summary>
    public interface IUserMapper
    {
        Task<IEnumerable<TenantDto>> GetTenantsAsync(ExternalLoginInfo loginInfo);

        Task<ExternalLoginResult> MapLoginAsync(ExternalLoginInfo loginInfo, string tenantName);
    }

    /// <summary>
    /// The mapper for a login's provider; the host registers it.
    /// </summary>
    public interface IUserMapperFactory
    {
        IUserMapper GetMapper(ExternalLoginInfo loginInfo);
    }
}
