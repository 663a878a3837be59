/*
 * Resolves external login claims to local users by user name. A single identifier is picked from
 * the claims and then looked up within one partition, or across all partitions when there is no
 * partition id. An invalid partition or a claim set with no usable name returns an empty array
 * rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Services.UserMapping;

namespace UiPath.IdentityServer.Web.Application.Services
{
    public class ExternalUserMappingByUsername
        : UserMapper, IExternalUserMappingServiceByUsername
    {
        private readonly MultiTenantUserManager _userManager;
        private readonly ILogger<ExternalUserMappingByUsername> _logger;

        public ExternalUserMappingByUsername(
            MultiTenantUserManager userManager,
            ILogger<ExternalUserMappingByUsername> logger)
        {
            _userManager = userManager;
            _logger = logger;
        }

        public async Task<ApplicationUser[]> TryMapExternalUserAsync(IEnumerable<Claim> claims,
            Partition partition, string userIdentifierClaimName)
        {
            _logger.LogInformation("Mapping external user with claims {claims} by username {identifier} and partitionId {partitionId}",
                claims, userIdentifierClaimName, partition?.Id);

            if (IsPartitionInvalid(partition))
            {
                _logger.LogInformation("The partition {partitionId} is not active", partition?.Id);
                return new ApplicationUser[0];
            }

            // The code below still allows for a null partition. A missing id selects the
            // cross-partition lookup instead of the single-partition one.
            var partitionId = partition?.Id;

            var identifier = GetIdentifier(claims, userIdentifierClaimName);
            if (identifier == null)
            {
                _logger.LogInformation("No user name that found inside the claims.");
                return new ApplicationUser[0];
            }

            if (!partitionId.HasValue)
            {
                _logger.LogInformation("Partition is null finding user by user-name {username}.", identifier);
                // With no partition id the search is not limited to one partition, so it may
                // return several users. The partitioned lookup below returns at most one user.
                return await _userManager.FindUsersByUsernameAsync(identifier, true);
            }

            var user = await _userManager.FindByNameAndPartitionAsync(identifier, partitionId.Value);

            if (user == null)
            {
                _logger.LogInformation("No user found that matches the name {username} and partition {partitionId}",
                    identifier, partition?.Id);
            }

            return user == null
                ? new ApplicationUser[0]
                : new[] {user};
        }

        /// <summary>
        /// Tries three claim types in order: the configured claim, then the JWT "name" claim, then
        /// ClaimTypes.Name. Only the first claim of each type is read, and a value that
        /// NullIfWhiteSpace turns into null falls through to the next type. Example: if the
        /// configured claim is absent and the "name" claim is alice, the result is alice.
        /// </summary>
        private string GetIdentifier(IEnumerable<Claim> claims, string userIdentifierClaimName)
        {
            return claims.FirstOrDefault(x => x.Type == userIdentifierClaimName)?.Value.NullIfWhiteSpace()
                ?? claims.FirstOrDefault(x => x.Type == JwtClaimTypes.Name)?.Value.NullIfWhiteSpace()
                ?? claims.FirstOrDefault(x => x.Type == ClaimTypes.Name)?.Value.NullIfWhiteSpace();
        }
    }
}
