using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Services.UserMapping;

namespace UiPath.IdentityServer.Web.Application.Services
{
    /// <summary>
    /// Windows sign-ins are matched only through the users' linked logins, which orchestrator
    /// auto-provisioning adds before the mapping runs.
    /// </summary>
    public class DirectoryUserMapper : UserMapper, IExternalUserMappingService
    {
        private readonly MultiTenantUserManager _userManager;
        private readonly ILogger _logger;

        public DirectoryUserMapper(MultiTenantUserManager userManager, ILogger logger)
        {
            _userManager = userManager;
            _logger = logger;
        }

        public async Task<ApplicationUser[]> TryMapExternalUserAsync(ExternalLoginInfo info, Partition partition)
        {
            _logger.LogDebug("Starting DirectoryUserMapper for provider key: {providerKey}", info.ProviderKey);

            if (IsPartitionInvalid(partition))
            {
                _logger.LogWarning("Parition {id} is invalid. Returning no users.", partition?.Id);
                return new ApplicationUser[0];
            }

            var users = await _userManager.FindUsersByLoginAsync(info.LoginProvider, info.ProviderKey, partition?.Id, true);

            _logger.LogDebug("Found {count} of users mapped by UserLogins table.", users.Length);

            return users;
        }
    }
}
