using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.Model.Authentication;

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

        /// <summary>
        /// The signed-in user of the session, or null.
        /// </summary>
        Task<UiUser> GetCurrentUser();

        /// <summary>
        /// The user of the tenant who holds that external login, or null.
        /// </summary>
        Task<UiUser> GetByExternalLoginAsync(int? tenantId, string loginProvider, string providerKey);

        /// <summary>
        /// Adds the user with its roles and answers it as stored; a random password is set when
        /// asked (for users that don't sign in with one).
        /// </summary>
        Task<UserDto> CreateAsync(UserDto userDto, bool generateRandomPassword);

        /// <summary>
        /// Saves the user's changes, its roles and its folders.
        /// </summary>
        Task UpdateWithRolesAndOuAsync(UserDto userDto);

        Task SetActiveAsync(long userId, bool active);
    }
}
