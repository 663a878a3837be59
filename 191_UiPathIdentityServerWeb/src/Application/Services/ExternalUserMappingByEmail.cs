using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Helpers;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Services.UserMapping;

namespace UiPath.IdentityServer.Web.Application.Services
{
    /// <summary>
    /// Resolves an external sign-in to local users by the e-mail in its claims ("email", else the
    /// WS-Federation e-mail or UPN), within the partition when one is given, else in every active
    /// partition. An inactive partition or a sign-in without e-mail maps to no user.
    /// </summary>
    public class ExternalUserMappingByEmail : UserMapper, IExternalUserMappingServiceByEmail
    {
        private readonly MultiTenantUserManager _userManager;
        private readonly ILogger<ExternalUserMappingByEmail> _logger;

        public ExternalUserMappingByEmail(MultiTenantUserManager userManager, ILogger<ExternalUserMappingByEmail> logger)
        {
            _userManager = userManager;
            _logger = logger;
        }

        public async Task<ApplicationUser[]> TryMapExternalUserAsync(IEnumerable<Claim> claims, Partition partition)
        {
            if (IsPartitionInvalid(partition))
            {
                _logger.LogInformation("The partition {partitionId} is not active", partition?.Id);
                return new ApplicationUser[0];
            }

            var email = ClaimHelper.GetEmail(claims);
            if (email == null)
            {
                _logger.LogInformation("No e-mail found inside the claims.");
                return new ApplicationUser[0];
            }

            if (partition == null)
            {
                return await _userManager.FindUsersByEmailAsync(email, true);
            }

            var user = await _userManager.FindByEmailAndPartitionAsync(email, partition.Id);
            return user == null ? new ApplicationUser[0] : new[] { user };
        }
    }
}
