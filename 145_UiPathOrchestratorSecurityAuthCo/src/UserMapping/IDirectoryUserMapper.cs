using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;

namespace UiPath.Orchestrator.Security.Auth.Common.UserMapping
{
    /// <summary>
    /// Maps a directory user, named by its directory domain and identifier, onto the tenants.
    /// </summary>
    public interface IDirectoryUserMapper
    {
        /// <summary>
        /// The tenants in which the directory user is known.
        /// </summary>
        Task<IEnumerable<TenantDto>> GetTenantsAsync(string domain, string identifier);

        /// <summary>
        /// Maps the directory user onto a user of the named tenant (in the caller's tenant scope).
        /// </summary>
        Task<ExternalLoginResult> MapLoginAsync(string domain, string identifier, string tenancyName);
    }

    public static class ExternalLoginResultExtensions
    {
        /// <summary>
        /// Whether the login was mapped onto a user.
        /// </summary>
        public static bool IsSuccess(this ExternalLoginResult result) => result != ExternalLoginResult.NotMapped;
    }
}
