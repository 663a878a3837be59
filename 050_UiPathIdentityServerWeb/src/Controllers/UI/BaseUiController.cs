/*
 * Shared base for the UI controllers, turning UI outcomes into redirects to frontend pages under
 * one configured base URL. The constructor fixes every route once. Each redirect helper then
 * appends its path to that base, usually adding a returnUrl or logoutId query parameter. Error
 * redirects go through RedirectWithErrorResult. MultiTenantChallange packs an external provider's
 * settings into the authentication properties before issuing a challenge.
 */
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.ActionResults;

namespace UiPath.IdentityServer.Web.Controllers.UI
{
    /// <summary>
    /// This controller is used to model UI workflows
    /// using controller actions.
    /// </summary>
    /// <remarks>
    /// <see cref="BaseUiController"/> and all inheritors are ignored by automatic documentation generator.
    /// </remarks>
    [ApiExplorerSettings(IgnoreApi = true)]
    public class BaseUiController : Controller
    {
        private readonly string _failedLoginRedirectUrl;
        private readonly AppSettings _appSettings;

        /// <summary>
        /// Frontend page URLs, computed once from the base URL and readable by derived controllers.
        /// </summary>
        internal readonly UiRoutes _routes;

        public BaseUiController(IOptions<AppSettings> appSettingsOptions)
        {
            var appSettings = appSettingsOptions.Value;
            // Without a FrontendUrl the base is "~", which makes every route app-relative, such as
            // "~/login". A trailing slash is trimmed, so a base ending in "/app/" yields
            // "/app/login" rather than a double slash.
            var frontendBaseUrl = "~";
            if (!appSettings.FrontendUrl.IsNullOrEmpty())
            {
                frontendBaseUrl = appSettings.FrontendUrl.TrimEnd('/');
            }

            _failedLoginRedirectUrl = appSettings.FailedLoginRedirectUrl;
            _routes = new UiRoutes(frontendBaseUrl);
            _appSettings = appSettings;
        }

        protected IActionResult RedirectToHome()
        {
            return Redirect(_routes.Home);
        }

        protected IActionResult RedirectToLogout(string logoutId = null)
        {
            if (logoutId.IsNullOrEmpty())
            {
                return Redirect(_routes.Logout);
            }

            // AddQueryString encodes the value and appends it with "?" or "&" as needed, giving
            // for example "~/logout?logoutId=abc".
            var redirectUrl = QueryHelpers.AddQueryString(_routes.Logout, "logoutId", logoutId);
            return Redirect(redirectUrl);
        }

        protected IActionResult RedirectToLogin(string returnUrl)
        {
            var redirectUrl = QueryHelpers.AddQueryString(_routes.Home, "returnUrl", returnUrl);
            return Redirect(redirectUrl);
        }

        protected IActionResult RedirectToHostLogin(string returnUrl)
        {
            var redirectUrl = QueryHelpers.AddQueryString(_routes.Configuration, "returnUrl", returnUrl);
            return Redirect(redirectUrl);
        }

        protected IActionResult RedirectToExternalIdentityChallange(int providerId, string returnUrl)
        {
            // Unlike the other helpers, this one stays inside the server: it targets the
            // InternalChallenge action of ExternalIdentity rather than a frontend page.
            return RedirectToAction("InternalChallenge", "ExternalIdentity", new { providerId, returnUrl });
        }

        protected IActionResult RedirectToTenantSelect(string returnUrl)
        {
            var redirectUrl = QueryHelpers.AddQueryString(_routes.TenantSelect, "returnUrl", returnUrl);
            return Redirect(redirectUrl);
        }

        protected IActionResult RedirectToOrganizationSelect(string returnUrl)
        {
            var redirectUrl = QueryHelpers.AddQueryString(_routes.OrganizationSelect, "returnUrl", returnUrl);
            return Redirect(redirectUrl);
        }

        /// <summary>
        /// When HideErrorCodesInUi is set, every code is replaced with UserLoginFailed, so the UI
        /// cannot tell failure reasons apart. The request's trace identifier is passed along with
        /// the error.
        /// </summary>
        public RedirectWithErrorResult RedirectToLoginError(UiErrorCode errorCode, string returnUrl)
        {
            return new RedirectWithErrorResult(
                uiPage: _routes.LoginPage,
                _appSettings.HideErrorCodesInUi ? UiErrorCode.UserLoginFailed : errorCode,
                returnUrl,
                failedLoginRedirectUrl: _failedLoginRedirectUrl,
                traceId: HttpContext.TraceIdentifier
            );
        }

        protected IActionResult RedirectToHomeWithError(string errorCode, string errorId)
        {
            // Redirects to main page with the error
            return new RedirectWithErrorResult(
                uiPage: _routes.Home,
                errorCode: errorCode,
                errorId: errorId
            );
        }

        /// <summary>
        /// This mutates the caller's properties. Items.Add throws if any of these keys is already
        /// present, so callers must pass properties without them. The provider id is stored as a
        /// string under ext_idp_id.
        /// </summary>
        protected IActionResult MultiTenantChallange(AuthenticationProperties properties, ExternalIdentityProvider externalIdp, string partitionGlobalId)
        {
            properties.Items.Add("OpenId_Authority", externalIdp.Authority);
            properties.Items.Add("OpenId_TenancyName", partitionGlobalId);
            properties.Items.Add("OpenId_ClientId", externalIdp.ClientId);
            properties.Items.Add("OpenId_ClientSecret", externalIdp.ClientSecret);
            properties.Items.Add("OpenId_ExternalLogoutUrl", externalIdp.LogoutUrl);
            properties.Items.Add("ext_idp_id", externalIdp.Id.ToString());
            return Challenge(properties, externalIdp.AuthenticationScheme);
        }

        /// <summary>
        /// Paths are built by plain concatenation, so the base must not end in "/"; the constructor
        /// trims it. Home keeps its trailing slash, so a base of "~" gives "~/".
        /// </summary>
        internal class UiRoutes
        {
            public readonly string Home;
            public readonly string Logout;
            public readonly string TenantSelect;
            public readonly string OrganizationSelect;
            public readonly string LoginPage;
            public readonly string Configuration;

            public UiRoutes(string baseUrl)
            {
                Home = baseUrl + "/";
                Logout = baseUrl + "/logout";
                TenantSelect = baseUrl + "/tenant-select";
                OrganizationSelect = baseUrl + "/organization-select";
                LoginPage = baseUrl + "/login";
                Configuration = baseUrl + "/configuration";
            }
        }
    }
}
