/*
 * Authorization filter that performs Windows auto-login for API requests that need authorization.
 * It first decides whether the request needs authorization at all; if not, it stores false under
 * the shared key so UiAuthorizationFilter skips it. For non-MVC controllers with Windows
 * auto-login enabled and no signed-in user, it authenticates with the Windows scheme. An
 * authenticated Windows user is logged into the tenant named by the request and signed in with a
 * persistent application cookie. An unauthenticated Windows principal gets a 401 at once. In the
 * remaining cases the request is left for the authorization filter.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using Abp;
using Abp.AspNetCore.Mvc.Extensions;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Localization;
using Abp.Runtime.Session;
using Abp.Web.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Web.Authorization;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Common.Extensions;
using UiPath.Orchestrator.Web.Common.Helpers;
using UiPath.Orchestrator.Web.Helpers;

namespace UiPath.Orchestrator.Web.Authentication
{
    public class UiApiAuthenticationFilter : IAsyncAuthorizationFilter, ITransientDependency
    {
        private readonly IAbpSession _session;
        private readonly ILocalizationManager _localizationManager;
        private readonly IIocResolver _iocResolver;
        private readonly IOptions<WindowsAuthSettings> _windowsOptions;

        public UiApiAuthenticationFilter(IAbpSession session, ILocalizationManager localizationManager, IIocResolver iocResolver, IOptions<WindowsAuthSettings> windowsOptions)
        {
            _session = session;
            _localizationManager = localizationManager;
            _iocResolver = iocResolver;
            _windowsOptions = windowsOptions;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            if (!ShouldAuthorizeRequest(context))
            {
                // If this filter has not run before UiAuthorizationFilter, the key is absent and
                // that filter checks the request anyway.
                context.HttpContext.Items.Add(UiAuthorizationHelper.ShouldAuthorizeRequestKey, false);
                return;
            }

            // MVC controllers are left to the cookie challenge that UiAuthorizationFilter issues
            // on failure; auto-login here serves only API calls.
            if(context.ActionDescriptor.IsFromController<BaseMvcController>())
            {
                return;
            }

            if (!CanPerformWindowsAuthentication(context))
            {
                return;
            }

            // Null when Windows auth is disabled or the scheme's principal is not a
            // WindowsPrincipal; the request then goes on without a user being signed in.
            WindowsPrincipal windowsPrincipal = await GetWindowsPrincipalAsync(context);

            if (windowsPrincipal == null)
            {
                return;
            }

            if (windowsPrincipal.Identity.IsAuthenticated)
            {
                await PerformWindowsAuthenticationAsync(context);
            }
            else
            {
                // Setting Result short-circuits the pipeline, so neither the action nor
                // UiAuthorizationFilter runs for this request.
                CreateUnAuthorizedResponse(context);
            }
        }

        private static bool ShouldAuthorizeRequest(AuthorizationFilterContext context)
        {
            // Any allow-anonymous filter on the action wins over authorize attributes.
            if (context.Filters.Any(item => item is IAllowAnonymousFilter))
            {
                return false;
            }

            // authorize only controller actions
            if (!context.ActionDescriptor.IsControllerAction())
            {
                return false;
            }
            
            var actionInfo = context.ActionDescriptor.AsControllerActionDescriptor();

            // authorize only if controller or action has [AbpAuthorize] or [S2SAuthorize]
            if (!actionInfo.ActionOrControllerHasAttribute<IAbpAuthorizeAttribute>() 
                && !actionInfo.ActionOrControllerHasAttribute<IS2SAuthorizeAttribute>())
            {
                return false;
            }

            return true;
        }

        private bool CanPerformWindowsAuthentication(AuthorizationFilterContext context)
        {
            // All four must hold: Windows auth enabled, API auto-login on, no user id in the
            // session, and no Orchestrator.External cookie. For example, a request whose session
            // already has a user skips Windows login entirely.
            return _windowsOptions.Value.Enabled && _windowsOptions.Value.ApiAutoLogin && !_session.UserId.HasValue && !context.HttpContext.Request.Cookies.ContainsKey("Orchestrator.External");
        }

        private async Task PerformWindowsAuthenticationAsync(AuthorizationFilterContext context)
        {
            // Reads the Windows scheme result again, which is cached per request, to get the
            // primary SID. Without a SID nothing is signed in and the request's user stays as it
            // was.
            var loginInfo = await context.TryExtractWindowsExternalLogin();
            if (loginInfo == null)
            {
                return;
            }

            // NuGet endpoints carry the tenant in the route. Other calls use the
            // X-UIPATH-TenantName header, which becomes an empty string when absent.
            var tenantName = context.HttpContext.Request.IsNugetEndpoint() 
                ? context.RouteData.GetTenantName() 
                : context.HttpContext.Request.Headers["X-UIPATH-TenantName"].ToString();

            // The login manager is resolved for this call only and disposed when the using block
            // ends.
            using (var loginManager = _iocResolver.ResolveAsDisposable<Security.Auth.Common.IWindowsLoginManager>())
            {
                var (loginResult, _) = await loginManager.Object.LoginAsync(loginInfo, tenantName);

                // Any other login result leaves the request's user unchanged.
                if (loginResult.Result == AbpLoginResultType.Success)
                {
                    await SetNewIdentityAsync(context, new ClaimsPrincipal(loginResult.Identity));
                }
            }
        }

        private async Task SetNewIdentityAsync(AuthorizationFilterContext context, ClaimsPrincipal newPrincipal)
        {
            // side effects are safe, IdentityConstants.ApplicationScheme is persisted in cookie only - not request header
            // side effects in the context of Orchestrator should only be position of authentication && authorization in MVC pipeline
            var applicationIdentity = context.HttpContext.User.Identities.FirstOrDefault(i => i.AuthenticationType == IdentityConstants.ApplicationScheme);
            if (applicationIdentity != null)
            {
                // An existing application-scheme identity must carry both the name-identifier and
                // tenant-id claims, since First throws when either is missing. Removing them drops
                // the previous user and tenant from that identity.
                var claimNameId = applicationIdentity.Claims.First(c => c.Type == ClaimTypes.NameIdentifier);
                var claimTenantId = applicationIdentity.Claims.First(c => c.Type == "http://www.aspnetboilerplate.com/identity/claims/tenantId");
                applicationIdentity.RemoveClaim(claimNameId);
                applicationIdentity.RemoveClaim(claimTenantId);
            }

            // according to https://docs.microsoft.com/en-us/aspnet/core/security/authentication/cookie?view=aspnetcore-5.0#signing-out
            // to protect against session fixation, sign out before signing in
            await context.HttpContext.SignOutAfterLoginAsync();

            // The cookie is persistent and expires CookieExpireMinutes from now; for example, 60
            // gives an expiry one hour after this request.
            var globalSettings = _iocResolver.Options<GlobalAuthenticationSettings>();
            await context.HttpContext.SignInAsync(IdentityConstants.ApplicationScheme, newPrincipal, new AuthenticationProperties { IsPersistent = true, ExpiresUtc = DateTime.UtcNow.AddMinutes(globalSettings.CookieExpireMinutes) });

            // Assigning User makes the new principal visible to later filters in this same
            // request; the cookie itself only comes back with the next request.
            context.HttpContext.User = newPrincipal;
        }

        private async Task<WindowsPrincipal> GetWindowsPrincipalAsync(AuthorizationFilterContext context)
        {
            if (!_windowsOptions.Value.Enabled)
            {
                return null;
            }

            // Authenticate method might be called multiple times during a request's lifetime,
            // but the returned value is cached after the first call
            var windowsAuthenticationResult = await context.HttpContext.AuthenticateAsync("Windows");
            // The as-cast yields null both for a non-Windows principal and when authentication
            // returned no principal.
            return windowsAuthenticationResult.Principal as WindowsPrincipal;
        }

        private void CreateUnAuthorizedResponse(AuthorizationFilterContext context)
        {
            var unAuthorized = StatusCodes.Status401Unauthorized;

            // Uses the same localized 401 texts as UiAuthorizationFilter's unauthenticated
            // response, so both filters answer alike.
            var unAuthorizedErrorInfo = new ErrorInfo(
                        _localizationManager.GetString("AbpWeb", "DefaultError401"),
                        _localizationManager.GetString("AbpWeb", "DefaultErrorDetail401"));

            context.Result = new ObjectResult(new UiAjaxResponse(unAuthorizedErrorInfo, true))
            {
                StatusCode = unAuthorized
            };
        }
    }
}
