/*
 * Maps a SAML external login to local users using the strategy in the first active Saml2
 * provider's settings, matching either by email or by a configured user-name claim. The strategy's
 * result is then reconciled with users already linked to this login provider and key. A single
 * match within a partition wins outright. Otherwise, linked users are merged in when any of them
 * belongs to a master partition that no mapped user covers.
 */
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Services.UserMapping;

namespace UiPath.IdentityServer.Web.Application.Services
{
    public class SamlUserMapper : UserMapper, IExternalUserMappingService
    {
        /// <summary>
        /// Static, so the settings deserialized by the first successful call are shared by every
        /// instance and are not reloaded while non-null.
        /// </summary>
        private static Saml2ProviderSettings _settings;
        private readonly IExternalIdentityProviderService _providerService;
        private readonly MultiTenantUserManager _userManager;
        private readonly IExternalUserMappingServiceByEmail _userMapByEmailService;
        private readonly IExternalUserMappingServiceByUsername _userMapByUsernameService;
        private readonly ILogger _logger;

        public SamlUserMapper(
            IExternalIdentityProviderService providerService,
            IExternalUserMappingServiceByEmail userMapByEmailService,
            IExternalUserMappingServiceByUsername userMapByUsernameService,
            MultiTenantUserManager userManager,
            ILogger logger)
        {
            _providerService = providerService;
            _userManager = userManager;
            _userMapByEmailService = userMapByEmailService;
            _userMapByUsernameService = userMapByUsernameService;
            _logger = logger;
        }

        public async Task<ApplicationUser[]> TryMapExternalUserAsync(ExternalLoginInfo info, Partition partition)
        {
            ApplicationUser[] mappedUsers = new ApplicationUser[0];

            if (IsPartitionInvalid(partition))
            {
                _logger.LogWarning("Parition {id} is invalid. Returning no users.", partition?.Id);
                return mappedUsers;
            }

            var claims = info.Principal.Claims;

            var settings = await GetSaml2Settings();

            _logger.LogDebug("Using mapping strategy: {samlMappingStrategy}", settings?.ExternalAuthUserMappingStrategy);

            // Null settings, or a strategy other than the two handled cases, leave mappedUsers
            // empty. In that case only the external-login lookup below can produce users.
            if (settings != null)
            {
                switch (settings.ExternalAuthUserMappingStrategy)
                {
                    case ExternalUserMappingStrategy.ByUserEmail:
                        mappedUsers = await _userMapByEmailService.TryMapExternalUserAsync(claims, partition);
                        break;
                    case ExternalUserMappingStrategy.ByUserName:
                        mappedUsers = await _userMapByUsernameService.TryMapExternalUserAsync(claims, partition, settings.ExternalAuthUserIdentifierClaim);
                        break;
                }
            }

            _logger.LogDebug("Mapped users count is {count}", mappedUsers.Length);

            // With a partition and exactly one mapped user, the external-login lookup is skipped
            // entirely.
            if (partition != null && mappedUsers.Count() == 1)
            {
                _logger.LogDebug("Got single mapped user with with userId [{userId}]", mappedUsers[0].Id);
                return mappedUsers;
            }

            var mappedUserPartitionIds = mappedUsers
                .Select(user => user.MasterPartitionId)
                .ToHashSet();

            var externalLoginUsers = await _userManager
                .FindUsersByLoginAsync(info.LoginProvider, info.ProviderKey, partition?.Id, true);

            _logger.LogDebug("Mapped user partitionIds are: {@partitionIds}",  mappedUserPartitionIds);

            _logger.LogDebug("ExternalLoginUsers partitionIds are: {@partitionIds}", externalLoginUsers.Select(s => s.MasterPartitionId));

            // if the user already has the same masterPartitionId, it doesn't matter because mappings get priority
            if (externalLoginUsers.All(user => mappedUserPartitionIds.Contains(user.MasterPartitionId)))
            {
                // All is true for an empty sequence, so having no linked users also returns just
                // the mapped users. Example: mapped A in p1 with linked C in p1 returns [A];
                // mapped A in p1 with linked B in p2 falls through to the union.
                return mappedUsers;
            }

            // Merges both lists, with duplicates dropped by user Id. With mapped A (p1) and linked
            // B (p2), the result holds both B and A.
            return externalLoginUsers
                .Union(mappedUsers, (x, y) => x.Id == y.Id, user => user.Id.GetHashCode())
                .ToArray();
        }

        /// <summary>
        /// ??= deserializes only while the cached value is null, so a null deserialization result
        /// is retried on the next call.
        /// </summary>
        private async Task<Saml2ProviderSettings> GetSaml2Settings()
        {
            return _settings ??=
                JsonConvert.DeserializeObject<Saml2ProviderSettings>((await _providerService.GetFirstActiveOrDefaultAsync("Saml2")).Settings);
        }
    }
}
