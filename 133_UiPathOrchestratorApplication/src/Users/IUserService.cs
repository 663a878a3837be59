using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;

namespace UiPath.Orchestrator.Application.Users
{
    /// <summary>
    /// The users of the current tenant; the host registers it.
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// The sign-in identity of the user with that user name.
        /// </summary>
        Task<ClaimsPrincipal> CreateIdentityByUsernameAsync(string username);

        /// <summary>
        /// The tenant of the user who holds that external login, or null.
        /// </summary>
        Task<TenantDto> GetTenantByExternalLogin(string loginProvider, string providerKey);
    }
}
