using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;

namespace UiPath.IdentityServer.Web.Application.Authentication
{
    /// <summary>
    /// The claims of a signed-in user, for the session cookie and the issued tokens: the
    /// library's (id, user name, e-mail, security stamp), the global id of the user's master
    /// partition (prt_id), the names, and the host administrator flag for holders of the host
    /// partition's Admin role.
    /// </summary>
    public class UiPathClaimsPrincipalFactory : UserClaimsPrincipalFactory<ApplicationUser>
    {
        private readonly IPartitionService _partitionService;
        private readonly IUserService _userService;

        public UiPathClaimsPrincipalFactory(MultiTenantUserManager userManager, IOptions<IdentityOptions> optionsAccessor,
            IPartitionService partitionService, IUserService userService)
            : base(userManager, optionsAccessor)
        {
            _partitionService = partitionService;
            _userService = userService;
        }

        protected override async Task<ClaimsIdentity> GenerateClaimsAsync(ApplicationUser user)
        {
            var identity = await base.GenerateClaimsAsync(user);

            var partition = await _partitionService.GetAsync(user.MasterPartitionId);
            if (partition != null)
            {
                identity.AddClaim(new Claim(UiClaims.PartitionId, partition.GlobalId.ToString()));
            }

            if (!string.IsNullOrEmpty(user.Name))
            {
                identity.AddClaim(new Claim(JwtClaimTypes.GivenName, user.Name));
            }

            if (!string.IsNullOrEmpty(user.Surname))
            {
                identity.AddClaim(new Claim(JwtClaimTypes.FamilyName, user.Surname));
            }

            if (await _userService.IsInHostAdminRole(user))
            {
                identity.AddClaim(new Claim(UiClaims.HostAdmin, "true"));
            }

            return identity;
        }
    }
}
