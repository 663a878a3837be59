using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Services;
using UiPath.IdentityServer.Web.Application.WindowsTempLogin;
using UiPath.IdentityServer.Web.Services.IdentityServer;

namespace UiPath.IdentityServer.Web.Services.WindowsTempLogin
{
    /// <summary>
    /// A temporary Windows sign-in has no local user: its principal is the Windows account (the
    /// login's key as subject, its name and its group SIDs), and the tokens issued for it carry
    /// those claims. Every other subject goes through the local profile service.
    /// </summary>
    public class WindowsTempLoginProfileService : ProfileService, IWindowsTempLoginProfileService
    {
        public const string WindowsLoginProvider = "Windows.Scheme";

        public WindowsTempLoginProfileService(MultiTenantUserManager userManager, IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory)
            : base(userManager, claimsFactory)
        {
        }

        public ClaimsPrincipal GetWindowsTempLoginPrincipal(ExternalLoginInfo info)
        {
            var identity = new ClaimsIdentity(TempWindowsConstants.WindowsAuthTempCookieScheme, JwtClaimTypes.Name, JwtClaimTypes.Role);
            identity.AddClaim(new Claim(JwtClaimTypes.Subject, info.ProviderKey));
            identity.AddClaim(new Claim(JwtClaimTypes.IdentityProvider, info.LoginProvider));
            identity.AddClaim(new Claim(JwtClaimTypes.AuthenticationMethod, "external"));
            identity.AddClaim(new Claim(JwtClaimTypes.AuthenticationTime,
                DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64));

            var name = info.Principal?.FindFirst(ClaimTypes.Name)?.Value ?? info.Principal?.Identity?.Name ?? info.ProviderKey;
            identity.AddClaim(new Claim(JwtClaimTypes.Name, name));

            foreach (var group in info.Principal?.FindAll(ClaimTypes.GroupSid) ?? Enumerable.Empty<Claim>())
            {
                identity.AddClaim(new Claim(ClaimTypes.GroupSid, group.Value));
            }

            return new ClaimsPrincipal(identity);
        }

        public override Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            if (IsWindowsTempLogin(context.Subject))
            {
                context.IssuedClaims.AddRange(context.Subject.Claims.Where(c =>
                    c.Type == JwtClaimTypes.Name || c.Type == ClaimTypes.GroupSid));
                return Task.CompletedTask;
            }

            return base.GetProfileDataAsync(context);
        }

        public override Task IsActiveAsync(IsActiveContext context)
        {
            if (IsWindowsTempLogin(context.Subject))
            {
                context.IsActive = true;
                return Task.CompletedTask;
            }

            return base.IsActiveAsync(context);
        }

        private static bool IsWindowsTempLogin(ClaimsPrincipal subject)
        {
            return subject?.Identities.Any(i => i.AuthenticationType == TempWindowsConstants.WindowsAuthTempCookieScheme) == true;
        }
    }
}
