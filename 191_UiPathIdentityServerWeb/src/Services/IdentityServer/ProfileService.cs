/*
 * Supplies user claims and active status to IdentityServer. Both methods load the user for the
 * token subject through the multi-tenant user manager. GetProfileDataAsync builds a claims
 * principal for that user with the claims factory and issues its claims. IsActiveAsync reports
 * active exactly when a user is found.
 */
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Services;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Microsoft.AspNetCore.Identity;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    public class ProfileService : IProfileService
    {
        readonly MultiTenantUserManager _userManager;
        readonly IUserClaimsPrincipalFactory<ApplicationUser> _claimsFactory;

        public ProfileService(MultiTenantUserManager userManager, IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory)
        {
            _userManager = userManager;
            _claimsFactory = claimsFactory;
        }

        public virtual async Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            var user = await _userManager.GetUserAsync(context.Subject);
            var principal = await _claimsFactory.CreateAsync(user);

            // Adds every claim of the built principal, without filtering by the claim types the
            // request asked for.
            context.IssuedClaims.AddRange(principal.Claims);
        }

        public virtual async Task IsActiveAsync(IsActiveContext context)
        {
            var user = await _userManager.GetUserAsync(context.Subject);
            context.IsActive = (user != null);
        }
    }
}
