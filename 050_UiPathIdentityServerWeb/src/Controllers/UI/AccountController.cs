/*
 * Drives the browser-facing login and logout flows for the identity server. Login reads acr values
 * from the return URL and sends the user to one of three places: the host configuration page, a
 * challenge for a single external identity provider, or the frontend login page. Logout signs the
 * user out locally and raises a logout event. When the logout model asks for it, the signout then
 * cascades to an external provider before the logged-out page is shown. ForceLogout is a
 * cloud-only variant: it validates the client and its post logout redirect URI, then signs out
 * through the provider chosen for the empty partition key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.StandIn;
using IdentityServer4.Events;
using IdentityServer4.Extensions;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Web.Models;
using UiPath.IdentityServer.Web.Models.Input;
using UiPath.IdentityServer.Web.Services.Extensions;
using ResourceStrings = UiPath.IdentityServer.Resources.Server.Resource;

namespace UiPath.IdentityServer.Web.Controllers.UI
{
    /// <summary>
    /// Every action resolves under ui/Account, for example ui/Account/Login; the redirect helpers
    /// that send users to frontend pages come from BaseUiController.
    /// </summary>
    [Route("ui/[controller]")]
    [Area("ui")]
    [ValidateModel]
    public class AccountController : BaseUiController
    {
        private readonly MultiTenantSignInManager _signInManager;
        private readonly Application.Services.Interfaces.IModelBuilderService _modelBuilderService;
        private readonly IExternalIdentityProviderService _idpService;
        private readonly IEventService _events;
        private readonly ITenantService _tenantService;
        private readonly IPartitionService _partitionService;
        /// <summary>
        /// Used only by Login, to pull acr values out of a return URL and to decide from them
        /// whether host login was requested.
        /// </summary>
        private readonly IUrlSplitterService _acrSplitterService;
        private readonly IClientService _clientService;
        private readonly IHostEnvironment _environment;
        private readonly ILogger<AccountController> _logger;
        /// <summary>
        /// Used only by ForceLogout, to check the requested post logout redirect URI against what
        /// the client has registered.
        /// </summary>
        private readonly IRedirectUriValidator _forceLogoutRedirectValidator;

        /// <summary>
        /// Models and handles user logout, login.
        /// </summary>
        public AccountController(
            MultiTenantSignInManager signInManager,
            IEventService events,
            Application.Services.Interfaces.IModelBuilderService modelBuilderService,
            ITenantService tenantService,
            IPartitionService partitionService,
            IExternalIdentityProviderService idpService,
            IUrlSplitterService acrSplitterService,
            IOptions<AppSettings> appSettings,
            IClientService clientService,
            IHostEnvironment environment,
            ILogger<AccountController> logger,
            IRedirectUriValidator forceLogoutValidator
            )
            : base(appSettings)
        {
            _signInManager = signInManager;
            _events = events;
            _modelBuilderService = modelBuilderService;
            _tenantService = tenantService;
            _partitionService = partitionService;
            _idpService = idpService;
            _acrSplitterService = acrSplitterService;
            _clientService = clientService;
            _environment = environment;
            _logger = logger;
            _forceLogoutRedirectValidator = forceLogoutValidator;
        }

        /// <summary>
        /// Entry point into the logout workflow.
        /// </summary>
        [HttpGet("Logout")]
        public async Task<IActionResult> LogoutGet(string logoutId)
        {
            //Show Logout confirmation
            var model = await _modelBuilderService.CreateLogoutModelAsync(logoutId, User);

            // If the request comes from an unauthenticated user, there is no need to show the log out prompt - simply redirect.
            if (!User.IsCookieAuthenticated())
            {
                // With no cookie session there is nothing to sign out, so the user goes to the
                // model's post logout redirect URI, or to the frontend home when that is empty.
                return Redirect(model);
            }

            // An authenticated user either confirms on the frontend logout page, which is handed
            // the logoutId, or is signed out right away.
            if (model.ShowLogoutPrompt)
            {
                // The user has to confirm the logout on the logout page first.
                return RedirectToLogout(logoutId);
            }

            return await Logout(model);
        }

        /// <summary>
        /// Handles the logout action.
        /// </summary>
        [HttpPost("Logout")]
        public async Task<IActionResult> LogoutPost(string logoutId)
        {
            //Process Logout
            var model = await _modelBuilderService.CreateLogoutModelAsync(logoutId, User);
            // Unlike the GET, there is no authentication or prompt check here; the model is
            // rebuilt from logoutId and the signout runs directly.
            return await Logout(model);
        }

        /// <summary>
        /// The local signout always runs first, so the local session is ended even when an external
        /// provider signout follows. With a cascade, the returned SignOut result hands control to
        /// the scheme's handler, and the browser comes back through LoggedOut. Without one,
        /// LoggedOut is rendered in this same response.
        /// </summary>
        private async Task<IActionResult> Logout(LogoutModel model)
        {
            await SignOutUser();

            //Redirect to external Idp for cascade logout
            if (model.TriggerExternalSignout)
            {
                // This triggers a redirect to the external provider for signout.
                var url = Url.Action("LoggedOut", new { model.LogoutId });
                // The return target after the external signout is LoggedOut with the same
                // logoutId, so the logged-out page can still build its model.
                var properties = new AuthenticationProperties
                {
                    RedirectUri = url,
                };

                // Pass the external provider's settings on to the oidc signout
                if (model.ExternalAuthenticationScheme == "oidc")
                {
                    // Only the oidc scheme gets these items. They carry this provider's authority,
                    // credentials and logout URL with the signout request, for the handler of that
                    // scheme to read. The post logout redirect here matches RedirectUri above.
                    properties.Items.Add("OpenId_Authority", model.ExternalAuthenticationAuthority);
                    properties.Items.Add("OpenId_ClientId", model.ExternalAuthenticationClientId);
                    properties.Items.Add("OpenId_ClientSecret", model.ExternalAuthenticationClientSecret);
                    properties.Items.Add("OpenId_ExternalLogoutUrl", model.ExternalAuthenticationLogoutUrl);
                    properties.Items.Add("OpenId_PostLogoutRedirectUri", url);
                }
                return SignOut(properties, model.ExternalAuthenticationScheme);
            }

            // No cascade: the logged-out page is produced directly, with no extra round trip.
            return await LoggedOut(model.LogoutId);
        }

        /// <summary>
        /// Show logged out page
        /// </summary>
        [HttpGet("LoggedOut")]
        public async Task<IActionResult> LoggedOut(string logoutId)
        {
            //Build a model so the logged out page knows what to display
            var model = await _modelBuilderService.CreateLoggedOutModelAsync(logoutId);
            ViewData["Title"] = "Logged Out of UiPath services";
            return View("LoggedOut", model);
        }

        /// <summary>
        /// Order matters here. The parameters are validated before anything happens. The provider
        /// is resolved before the local signout, so a missing provider throws while the user is
        /// still signed in.
        /// </summary>
        [HttpGet("ForceLogout")]
        public async Task<IActionResult> ForceLogout(string clientId, string postLogoutRedirectUri)
        {
            await ValidateForceLogoutParametersAsync(clientId, postLogoutRedirectUri);

            // Guid.Empty is the partition key, so both the partition lookup and the tenant lookup
            // use it. FindDefaultIdpToChallengeAsync returns null when several non-exclusive
            // providers exist, and that also ends in the exception below.
            var defaultIdp = await FindDefaultIdpToChallengeAsync(Guid.Empty);
            if (defaultIdp is null)
            {
                _logger.LogError("Force logout only works with the default IDP.");
                throw new ArgumentException(ResourceStrings.LogOutFailed);
            }

            // A failure in the local signout is only logged; the redirect to the external provider
            // still goes ahead.
            try
            {
                await SignOutUser();
            }
            catch (Exception ex)
            {
                _logger.LogWarning("Force logout failed.", ex);
            }
            // No RedirectUri is set; the way back is the already validated postLogoutRedirectUri,
            // passed in the items.
            var properties = new AuthenticationProperties();
            properties.Items.Add("OpenId_Authority", defaultIdp.Authority);
            properties.Items.Add("OpenId_ClientId", defaultIdp.ClientId);
            properties.Items.Add("OpenId_ClientSecret", defaultIdp.ClientSecret);
            properties.Items.Add("OpenId_ExternalLogoutUrl", defaultIdp.LogoutUrl);
            properties.Items.Add("OpenId_PostLogoutRedirectUri", postLogoutRedirectUri);
            return SignOut(properties, defaultIdp.AuthenticationScheme);
        }

        /// <summary>
        /// The checks run in this order: no return URL, then the host login flag, then a default
        /// provider for the partition, and last the frontend login page.
        /// </summary>
        [HttpGet("Login")]
        public async Task<IActionResult> Login([FromQuery] string returnUrl)
        {
            if (string.IsNullOrWhiteSpace(returnUrl))
            {
                return RedirectToLogin(returnUrl);
            }

            // The acr values come from the return URL itself; a tenant entry holding a GUID
            // selects the partition used below.
            var acrValues = _acrSplitterService.GetAcrValuesFromReturnUrl(returnUrl);
            if (_acrSplitterService.GetHostLogin(acrValues))
            {
                return RedirectToHostLogin(returnUrl);
            }

            // When there is no tenant entry that parses as a GUID, the host partition is used.
            var partitionKey = await GetPartitionKeyFromAcrValuesAsync(acrValues);
            var externalIdp = await FindDefaultIdpToChallengeAsync(partitionKey);
            if (externalIdp != null)
            {
                return RedirectToExternalIdentityChallange(externalIdp.Id, returnUrl);
            }

            return RedirectToLogin(returnUrl);
        }

        /// <summary>
        /// Selection rules: no usable providers gives null; any exclusive provider gives the first
        /// exclusive one; exactly one non-exclusive provider gives that one unless the tenant has
        /// basic auth enabled; two or more non-exclusive providers give null. For example,
        /// non-exclusive [A, B] yields null, while [A] alone with EnableBasicAuth false yields A.
        /// </summary>
        private async Task<ExternalIdentityProvider> FindDefaultIdpToChallengeAsync(Guid partitionKey)
        {
            var partition = await _partitionService.GetAsync(partitionKey);
            // Get the usable idps of that partition
            var usableIdps = await _idpService.GetAllUsableProvidersAsync(partition);

            // A null list and an empty list both mean there is nothing to challenge.
            if (usableIdps.IsNullOrEmpty()) return null;

            // An exclusive IDP is always challenged. If there are several, the first one in the list is returned.
            var defaultIdp = usableIdps.FirstOrDefault(x => x?.IsExclusive ?? false);

            if (! (defaultIdp is null)) return defaultIdp;

            // For non-exclusive IDP when there are more than one you should not challenge any of them
            if (usableIdps.Count() == 1)
            {
                // The tenant is looked up with the same key as the partition; a missing tenant is
                // treated like one with basic auth disabled.
                var tenant = await _tenantService.GetAsync(partitionKey);
                // When basic authentication is enabled we should not challenge any non-exclusive IDP
                if(tenant is null || !tenant.EnableBasicAuth)
                {
                    return usableIdps.First();
                }
            }

            return null;
        }

        /// <summary>
        /// Example: acr values holding tenant = a valid GUID return that GUID. A null dictionary, a
        /// missing key, or a value that is not a GUID, such as "acme", all fall back to the host
        /// partition's GlobalId.
        /// </summary>
        private async Task<Guid> GetPartitionKeyFromAcrValuesAsync(IDictionary<string, string> acrValues)
        {
            if (acrValues != null
                && acrValues.TryGetValue("tenant", out var orgKey)
                && Guid.TryParse(orgKey, out var partitionKey))
            {
                return partitionKey;
            }

            var hostPartition = await _partitionService.GetHostPartitionAsync();
            return hostPartition.GlobalId;
        }

        /// <summary>
        /// Shared by both logout paths. The event is raised only after SignOutAsync completes, so
        /// if that call throws, no event is raised.
        /// </summary>
        private async Task SignOutUser()
        {
            await _signInManager.SignOutAsync();
            await _events.RaiseAsync(new UserLogoutSuccessEvent(User?.GetSubjectId(), User?.GetDisplayName()));
        }

        /// <summary>
        /// Base redirect - used post logout when clicking Log out in the UI
        /// </summary>
        private IActionResult Redirect(LogoutModel model)
        {
            // A null or empty PostLogoutRedirectUri sends the user to the frontend home instead.
            return (!string.IsNullOrEmpty(model.PostLogoutRedirectUri)) ? Redirect(model.PostLogoutRedirectUri) : RedirectToHome();
        }

        /// <summary>
        /// The environment and clientId checks throw at once, before any task exists. The client
        /// lookups run in the local async function, so their failures surface as a faulted task
        /// when ForceLogout awaits it. Every failure throws the same generic LogOutFailed message,
        /// while the log records the specific reason.
        /// </summary>
        private Task ValidateForceLogoutParametersAsync(string clientId, string postLogoutRedirectUri)
        {
            if (!_environment.IsCloud())
            {
                _logger.LogError("Force logout is only for cloud.");
                throw new NotSupportedException(ResourceStrings.LogOutFailed);
            }

            if (string.IsNullOrEmpty(clientId))
            {
                _logger.LogError($"{nameof(clientId)}: {clientId} is invalid.");
                throw new ArgumentException(ResourceStrings.LogOutFailed);
            }

            async Task ValidateAsync()
            {
                var client = await _clientService.GetAsync(clientId);
                if (client == null || !client.Enabled)
                {
                    _logger.LogError($"{nameof(clientId)}: {clientId} is invalid.");
                    throw new ArgumentException(ResourceStrings.LogOutFailed);
                }

                // The URI must match one of the client's registered post logout redirect URIs, as
                // judged by the validator.
                var postLogoutRedirectUriIsValid = await _forceLogoutRedirectValidator.IsPostLogoutRedirectUriValidAsync(postLogoutRedirectUri, client.ToModel());
                if (!postLogoutRedirectUriIsValid)
                {
                    _logger.LogError($"{nameof(postLogoutRedirectUri)}: {postLogoutRedirectUri} does not match any registered post logout redirect uri.");
                    throw new ArgumentException(ResourceStrings.LogOutFailed);
                }
            }

            return ValidateAsync();
        }
    }
}
