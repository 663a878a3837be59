/*
 * Extends the IdentityServer profile service with a method that builds a claims principal from an
 * ASP.NET Core external login result.
 */
using IdentityServer4.Services;
using Microsoft.AspNetCore.Identity;
using System.Security.Claims;

namespace UiPath.IdentityServer.Web.Application.WindowsTempLogin
{
    public interface IWindowsTempLoginProfileService : IProfileService
    {
        ClaimsPrincipal GetWindowsTempLoginPrincipal(ExternalLoginInfo info);
    }
}
