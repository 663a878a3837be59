/*
 * Maps an OAuth external login to local users by passing the principal's claims to the email-based
 * mapping service. Partitions that fail the base-class check are rejected first with an empty
 * array.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Services.UserMapping;

namespace UiPath.IdentityServer.Web.Application.Services
{
    public class OAuthUserMapper : UserMapper, IExternalUserMappingService
    {
        private readonly IExternalUserMappingServiceByEmail _userMapByEmailService;
        private readonly ILogger _logger;

        public OAuthUserMapper(
            IExternalUserMappingServiceByEmail userMapByEmailService,
            ILogger logger
            )
        {
            _userMapByEmailService = userMapByEmailService;
            _logger = logger;
        }

        public async Task<ApplicationUser[]> TryMapExternalUserAsync(ExternalLoginInfo info, Partition partition)
        {
            _logger.LogDebug("Starting OAuthUserMapper for provider key: {providerKey}", info.ProviderKey);

            if (IsPartitionInvalid(partition))
            {
                _logger.LogWarning("Parition {id} is invalid. Returning no users.", partition?.Id);
                return new ApplicationUser[0];
            }

            // Only the claims are passed on. The login provider and provider key play no part in
            // matching here, unlike the SAML mapper's external-login lookup.
            var userList = await _userMapByEmailService.TryMapExternalUserAsync(info.Principal.Claims, partition);

            // The ?. guards the log call in case the email service returns null. A null result is
            // then returned to the caller unchanged.
            _logger.LogDebug("Found {count} of users mapped by UserLogins table.", userList?.Length);

            return userList;
        }
    }
}
