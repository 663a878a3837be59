/*
 * Sets up cookie authentication at startup: the application cookie and security-stamp validator
 * are always configured, and the OpenID Connect scheme and external cookie only when system OpenID
 * Connect is enabled. The registered event handlers decide how unauthenticated and forbidden
 * requests are answered. Once the validation interval has passed since the cookie was issued, the
 * principal's tenant is checked for being active and the security stamp is validated inside a unit
 * of work. On refresh, old claims whose types the new principal lacks are carried over.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Security.Auth;
using UiPath.Orchestrator.Security.Auth.Common.Configuration;
using UiPath.Orchestrator.Security.Auth.Common.Extensions;
using UiPath.Orchestrator.Web.Common.Extensions;

namespace UiPath.Orchestrator.Startup
{
    public static class CookieAuthenticationExtensions
    {
        private const string _loginPath = "/Account/Login";
        private const string _returnUrlParameter = "returnUrl";

        public static IServiceCollection ConfigureCookieAuthentication(this IServiceCollection services, IWebHostEnvironment webHostEnvironment, ISettingsProvider settingsProvider)
        {
            ConfigureApplicationCookie(services, webHostEnvironment, settingsProvider);

            // BuildServiceProvider builds a separate provider from the registrations so far, only
            // to read the bound OpenID Connect options here.
            var systemOpenIdConnectSettings = services.BuildServiceProvider().GetRequiredService<IOptions<SystemOpenIdConnectSettings>>().Value;
            if (systemOpenIdConnectSettings.Enabled)
            {
                services.UseSystemOpenIdConnectAuthentication(systemOpenIdConnectSettings, settingsProvider.AuthCookieUsePathBase());

                ConfigureExternalCookie(services);
            }

            return services;
        }

        private static IServiceCollection ConfigureExternalCookie(this IServiceCollection services)
        {
            services.ConfigureExternalCookie(options =>
            {
                options.Cookie.Name = "Orchestrator.External";
            });

            return services;
        }

        private static IServiceCollection ConfigureApplicationCookie(this IServiceCollection services, IWebHostEnvironment webHostEnvironment, ISettingsProvider settingsProvider)
        {
            services.Configure<SecurityStampValidatorOptions>(options =>
            {
                // The setting is in seconds, and ValidateSecurityStampPostAffected reads the same
                // interval back.
                options.ValidationInterval = TimeSpan.FromSeconds(settingsProvider.CookieValidateInterval());
                options.OnRefreshingPrincipal = ApplicationCookieOnRefreshingPrincipal;
            });

            services.ConfigureApplicationCookie(options =>
            {
                options.LoginPath = new PathString(_loginPath);
                options.Events.OnRedirectToAccessDenied = ApplicationCookieOnRedirectToAccessDenied;
                options.Events.OnRedirectToLogin = ApplicationCookieOnRedirectToLogin;
                options.Events.OnValidatePrincipal = ApplicationCookieOnValidatePrincipal;
                options.ExpireTimeSpan = TimeSpan.FromMinutes(settingsProvider.CookieExpireMinutes());
                options.Cookie.Path = "/";
                options.Cookie.Name = ".AspNet.ApplicationCookie";
                options.Cookie.HttpOnly = true;
                options.Cookie.SameSite = SameSiteMode.Lax;
                // The secure flag is not enforced in development or when secure cookies are not
                // required; otherwise the cookie is secure only on HTTPS requests.
                options.Cookie.SecurePolicy = webHostEnvironment.IsDevelopment() || !settingsProvider.RequireSecureCookies()
                    ? CookieSecurePolicy.None 
                    : CookieSecurePolicy.SameAsRequest;
                options.ReturnUrlParameter = _returnUrlParameter;
            });

            return services;
        }

        /// <summary>
        /// Example: if the old principal has claims of types A and B and the refreshed one only A,
        /// the B claims are copied; types already present are neither duplicated nor overwritten.
        /// </summary>
        private static Task ApplicationCookieOnRefreshingPrincipal(SecurityStampRefreshingPrincipalContext refreshingPrincipalContext)
        {
            ((System.Security.Claims.ClaimsIdentity)refreshingPrincipalContext.NewPrincipal.Identity).AddClaims(
                refreshingPrincipalContext.CurrentPrincipal.Claims.Where(x => !refreshingPrincipalContext.NewPrincipal.Claims.Select(a => a.Type).Contains(x.Type)).ToList());

            return Task.CompletedTask;

        }

        private static Task ApplicationCookieOnRedirectToLogin(RedirectContext<CookieAuthenticationOptions> redirectContext)
        {
            // When another component has set the UnauthorizedApiCall item to true, the handler
            // returns without redirecting or setting a status.
            var isUnauthorizedApiCall = redirectContext.HttpContext.Items.TryGetValue("UnauthorizedApiCall", out var isUnauthorizedApiCallObject) &&
                                        isUnauthorizedApiCallObject is bool &&
                                        (bool)isUnauthorizedApiCallObject;

            if (isUnauthorizedApiCall)
            {
                return Task.CompletedTask;
            }

            // NuGet and SignalR requests get a bare 401 instead of a redirect to the login page.
            if (redirectContext.Request.IsNugetEndpoint() || redirectContext.Request.IsSignalREndpoint())
            {
                redirectContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return Task.CompletedTask;
            }

            // Strips each URL-encoded occurrence of the path base, ignoring case; with path base
            // /orch, "/orch/Account/Login?returnUrl=%2Forch%2Fjobs" becomes
            // "/orch/Account/Login?returnUrl=%2Fjobs", as only the encoded form matches.
            var redirectUri = System.Text.RegularExpressions.Regex.Replace(redirectContext.RedirectUri, System.Text.RegularExpressions.Regex.Escape(WebUtility.UrlEncode(redirectContext.Request.PathBase.Value)), string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            redirectContext.Response.Redirect(redirectUri);

            return Task.CompletedTask;
        }

        private static Task ApplicationCookieOnRedirectToAccessDenied(RedirectContext<CookieAuthenticationOptions> redirectContext)
        {
            if (redirectContext.Request.IsNugetEndpoint() || redirectContext.Request.IsSignalREndpoint())
            {
                redirectContext.Response.StatusCode = StatusCodes.Status403Forbidden;
            }
            else
            {
                redirectContext.Response.Redirect(redirectContext.RedirectUri);
            }

            return Task.CompletedTask;
        }

        private static async Task ApplicationCookieOnValidatePrincipal(CookieValidatePrincipalContext cookieValidatePrincipalContext)
        {
            var httpContext = cookieValidatePrincipalContext.HttpContext;
            // No check runs until the validation interval has passed since the cookie was issued.
            if (!ValidateSecurityStampPostAffected(httpContext, cookieValidatePrincipalContext.Properties.IssuedUtc))
            {
                return;
            }

            var unitOfWorkManager = httpContext.GetRequiredService<IUnitOfWorkManager>();
            var tenantId = cookieValidatePrincipalContext.Principal.GetTenantId();

            using (var uow = unitOfWorkManager.Begin())
            {
                // Scopes the unit of work to the tenant id from the cookie principal, so the stamp
                // validation below runs in that tenant.
                using (unitOfWorkManager.Current.SetTenantId(tenantId))
                {
                    if (tenantId.HasValue)
                    {
                        var tenantManager = httpContext.GetRequiredService<ITenantManager>();

                        // The MayHaveTenant filter is disabled only around the active check.
                        using (unitOfWorkManager.Current.DisableFilter(new[] { AbpDataFilters.MayHaveTenant }))
                        {
                            var isActive = await tenantManager.IsActiveAsync(tenantId.Value);
                            if (!isActive)
                            {
                                // An inactive tenant rejects the principal and signs out of the
                                // application scheme; CompleteAsync is not reached.
                                cookieValidatePrincipalContext.RejectPrincipal();
                                await cookieValidatePrincipalContext.HttpContext.SignOutAsync(IdentityConstants.ApplicationScheme);
                                return;
                            }
                        }
                    }

                    // Stamp validation can reject the principal or refresh it, and a refresh runs
                    // ApplicationCookieOnRefreshingPrincipal.
                    await SecurityStampValidator.ValidatePrincipalAsync(cookieValidatePrincipalContext);
                    await uow.CompleteAsync();
                }
            }
        }

        /// <summary>
        /// Example: with a 300-second interval, a cookie issued 299 or 300 seconds ago returns
        /// false and one issued 301 seconds ago returns true; a cookie with no issue time is always
        /// validated.
        /// </summary>
        internal static bool ValidateSecurityStampPostAffected(HttpContext httpContext, DateTimeOffset? issuedUtc)
        {
            var shouldValidate = !issuedUtc.HasValue;
            if (issuedUtc.HasValue)
            {
                var currentUtc = (httpContext.GetRequiredService<ISystemClock>()?.UtcNow) ?? DateTimeOffset.UtcNow;
                var timeElapsed = currentUtc.Subtract(issuedUtc.Value);
                var validationInterval = httpContext.GetRequiredService<IOptionsMonitor<SecurityStampValidatorOptions>>().CurrentValue.ValidationInterval;
                shouldValidate = timeElapsed > validationInterval;
            }
            return shouldValidate;
        }
    }
}
