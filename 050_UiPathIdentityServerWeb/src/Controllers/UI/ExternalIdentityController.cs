/*
 * Runs the external sign-in round trip for the identity server UI. Challenge checks the return
 * URL, makes sure the chosen provider loaded without errors and starts that provider's challenge
 * with a callback URL that carries the tenant. Callback reads the external login from the external
 * cookie and finds the organization or tenant it belongs to, redirecting to a selection page when
 * more than one matches. It then maps the login to exactly one local user and signs that user in.
 * The Tenants and Organizations GET actions list choices from the same external cookie, and their
 * POST actions send the pick back through Callback, so that cookie must last until Callback signs
 * it out.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using AutoMapper;
using IdentityServer4.Events;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Helpers;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.MultiTenant.Models;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.WindowsTempLogin;
using UiPath.IdentityServer.Web.ActionResults;
using UiPath.IdentityServer.Web.Services;
using UiPath.IdentityServer.Web.Services.Abstractions;
using UiPath.IdentityServer.Web.Services.UserMapping;
using UiPath.IdentityServer.Web.Services.WindowsTempLogin;
using Constants = UiPath.IdentityServer.Common.Constants;

namespace UiPath.IdentityServer.Web.Controllers.UI
{
    /// <summary>
    /// Every action here is reachable without a local session, because these actions are themselves
    /// the path to one.
    /// </summary>
    [AllowAnonymous]
    public class ExternalIdentityController : BaseUiController
    {
        /// <summary>
        /// Key of the authentication properties item that names the provider; Saml2RedirectCallback
        /// writes it before delegating to Callback.
        /// </summary>
        private const string LoginProviderKey = "LoginProvider";

        private readonly MultiTenantSignInManager _signInManager;
        private readonly IIdentityServerInteractionService _is4Interaction;
        private readonly IEventService _eventService;
        private readonly IUserService _userService;
        private readonly IAuditService _auditService;
        private readonly IExternalIdentityProviderService _identityProviderService;
        private readonly ILogger<ExternalIdentityController> _logger;
        private readonly MultiTenantUserManager _userManager;
        private readonly IUserOrgsMappingService _userOrgsMappingService;
        private readonly AppSettings _appSettings;
        private readonly IWindowsTempLoginProfileService _profileService;
        private readonly IMapper _mapper;
        private readonly IHostEnvironment _environment;
        /// <summary>
        /// Holds load errors per authentication scheme; Challenge refuses any provider whose scheme
        /// has a non-blank entry.
        /// </summary>
        private readonly IExternalIdentityProviderLoadExceptionStore _idpExceptionCache;
        private readonly IClientService _clientService;
        private readonly IOrchestratorAutoProvisionService _orchestratorAutoProvisionService;

        public ExternalIdentityController(
            MultiTenantSignInManager signInManager,
            IIdentityServerInteractionService is4Interaction,
            IEventService eventService,
            IUserService userService,
            IAuditService auditService,
            IUserOrgsMappingService userOrgsMappingService,
            IExternalIdentityProviderService identityProviderService,
            ILogger<ExternalIdentityController> logger,
            MultiTenantUserManager userManager,
            IOptions<AppSettings> appSettings,
            IWindowsTempLoginProfileService profileService,
            IMapper mapper,
            IHostEnvironment environment,
            IExternalIdentityProviderLoadExceptionStore idpExceptionCache,
            IClientService clientService,
            IOrchestratorAutoProvisionService orchestratorAutoProvisionService) : base(appSettings)
        {
            _signInManager = signInManager;
            _is4Interaction = is4Interaction;
            _eventService = eventService;
            _userService = userService;
            _auditService = auditService;
            _identityProviderService = identityProviderService;
            _logger = logger;
            _userManager = userManager;
            _userOrgsMappingService = userOrgsMappingService;
            // Settings are read once from the options value when the controller is built.
            _appSettings = appSettings.Value;
            _profileService = profileService;
            _mapper = mapper;
            _environment = environment;
            _idpExceptionCache = idpExceptionCache;
            _clientService = clientService;
            _orchestratorAutoProvisionService = orchestratorAutoProvisionService;
        }

        /// <summary>
        /// initiate roundtrip to external authentication provider
        /// </summary>
        [HttpGet]
        public Task<IActionResult> InternalChallenge(int providerId, string returnUrl)
        {
            // Delegates to the POST action, so GET and POST starts of the round trip share one set
            // of checks.
            return Challenge(providerId, returnUrl);
        }

        /// <summary>
        /// initiate roundtrip to external authentication provider
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Challenge(int providerId, string returnUrl)
        {
            // Throws ArgumentException for a non-local URL that IdentityServer does not accept,
            // and turns an empty one into "~/".
            returnUrl = ValidateReturnUrl(returnUrl);

            var externalIdp = await GetExternalIdentityProvider(providerId);
            // A provider whose scheme failed to load would fail inside the middleware, so the user
            // is sent to the login error page instead.
            if (!string.IsNullOrWhiteSpace(
                await _idpExceptionCache.GetProvidersLoadExceptionsAsync(externalIdp.AuthenticationScheme)))
            {
                return RedirectToLoginError(UiErrorCode.InvalidExternalIDPLoad, returnUrl);
            }

            var authRequestCtx = await _is4Interaction.GetAuthorizationContextAsync(returnUrl);
            var tenant = authRequestCtx?.Tenant;
            // A tenant is optional, but when the authorize request has one it must parse as a
            // GUID; a value such as "acme" ends with PartitionNotFound.
            if (!string.IsNullOrEmpty(tenant) && !Guid.TryParse(tenant, out _))
            {
                return RedirectToLoginError(UiErrorCode.PartitionNotFound, returnUrl);
            }

            // build a return URL so the middleware will redirect back to us after external provider authentication
            var callback = Url.Action(nameof(Callback), new
            {
                partitionGlobalId = tenant,
                returnUrl
            });

            // The last argument is null because no local user id is linked at challenge time.
            var props = _signInManager.ConfigureExternalAuthenticationProperties(externalIdp.AuthenticationScheme,
                callback, null);

            AddAdditionalChallengeParameters(props, externalIdp, returnUrl);

            // Zero keeps the middleware's default lifetime; with 10, the external properties
            // expire ten minutes from now.
            if (_appSettings.ExternalAuthExpirationInMins != 0)
            {
                props.ExpiresUtc = DateTimeOffset.UtcNow.AddMinutes(_appSettings.ExternalAuthExpirationInMins);
            }

            // The "oidc" scheme goes through MultiTenantChallange with the tenant; every other
            // scheme uses the plain challenge.
            if (externalIdp.AuthenticationScheme == "oidc")
            {
                return MultiTenantChallange(props, externalIdp, tenant);
            }

            return Challenge(props, externalIdp.AuthenticationScheme);
        }

        [HttpGet]
        public async Task<ActionResult<TenantSelectionDto>> Tenants()
        {
            // Reads the external cookie left by an earlier Callback that redirected here for
            // tenant selection; without it there is nothing to list.
            var info = await _signInManager.GetExternalLoginInfoAsync();
            if (info == null)
            {
                _logger.LogError("External login info was null.");
                return BadRequest(new
                {
                    error = _appSettings.HideErrorCodesInUi ? UiErrorCode.ExternalAuthenticationFailedMask : UiErrorCode.InvalidExternalLoginInfo
                });
            }

            // Windows logins get their tenants from the auto-provision service by domain and
            // provider key, not from mapped local users. Each tenant key must be a GUID string,
            // because Guid.Parse throws on anything else.
            if (info.LoginProvider == "Windows.Scheme")
            {
                var ouraTenants = await _orchestratorAutoProvisionService.GetTenantsAsync(
                    DirectoryUtils.GetDomainName(info),
                    info.ProviderKey);
                
                var tenants = ouraTenants.Select(t => new TenantSelectionDto
                {
                    Name = t.Name,
                    GlobalId = Guid.Parse(t.Key)
                });
                return Ok(tenants);
            }
            
            // A null partition asks for every local user linked to this login, so the tenants of
            // all of them are offered.
            var users = await _userService.MapExternalUserAuthAsync(info, null);
            
            var tenantsFromIdP = await _userService.GetUserTenantsAsync(users);
            var dtoTenantsFromIdP = _mapper.Map<TenantSelectionDto[]>(tenantsFromIdP);
                
            return Ok(dtoTenantsFromIdP);
        }

        /// <summary>
        /// Sign in external account for open id connect response_mode=form_post flow / captureaccountuserdetails page
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Tenants(Guid? globalId, string returnUrl = default)
        {
            // The chosen tenant GUID becomes Callback's partition, so Callback runs again with the
            // selection fixed.
            return await Callback(globalId, returnUrl, UiErrorCode.InvalidExternalLoginInfo);
        }

        [HttpGet]
        public async Task<ActionResult<OrganizationInfo>> Organizations()
        {
            var info = await _signInManager.GetExternalLoginInfoAsync();
            if (info == null)
            {
                _logger.LogError("External login info was null.");
                return BadRequest(new
                {
                    error = _appSettings.HideErrorCodesInUi ? UiErrorCode.ExternalAuthenticationFailedMask : UiErrorCode.InvalidExternalLoginInfo
                });
            }

            // Organizations are looked up by provider, provider key and email through the cached
            // global lookup; Callback uses the uncached one.
            var email = ClaimHelper.GetEmail(info.Principal.Claims);
            var organizations = await _userOrgsMappingService.GetUserOrganizationsGlobalUseCacheAsync(
                info.LoginProvider,
                info.ProviderKey,
                email);
            return Ok(organizations);
        }

        [HttpPost]
        public async Task<IActionResult> Organizations(Guid? globalId, string returnUrl = default)
        {
            // Same re-entry as the Tenants POST, with the selected organization's GUID as the
            // partition.
            return await Callback(globalId, returnUrl, UiErrorCode.InvalidExternalLoginInfo);
        }

        /// <summary>
        /// Entry point for external login providers
        /// Sign in accounts that have been external authorized for the given partition GUID
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Callback(
            Guid? partitionGlobalId,
            string returnUrl = default,
            UiErrorCode errorCode = UiErrorCode.InvalidExternalLoginInfo)
        {
            // A null result means the external cookie is missing or expired; the caller-supplied
            // error code is shown.
            var info = await _signInManager.GetExternalLoginInfoAsync();
            if (info == null)
            {
                _logger.LogError("External login info was null. Tenancy info: {tenancy}.", partitionGlobalId);
                return RedirectToLoginError(errorCode, returnUrl);
            }

            // On-premises Windows logins for clients that support Windows groups can skip user
            // mapping and use the temporary scheme.
            if (await IsTemporaryWindowsLoginAsync(returnUrl, info))
            {
                await SignInTemporaryWindowsUser(info);
                // For example "/connect/authorize/callback?a=1" becomes
                // "/connect/authorize/callback?a=1&force_windows=true".
                returnUrl = QueryHelpers.AddQueryString(returnUrl, "force_windows", "true");
                return Redirect(returnUrl);
            }

            // In the cloud with no partition chosen yet, the partition is worked out from the
            // user's organizations.
            if (!partitionGlobalId.HasValue && _environment.IsCloud())
            {
                var email = ClaimHelper.GetEmail(info.Principal.Claims);
                var organizations =
                    await _userOrgsMappingService.GetUserOrganizationsGlobalAsync(info.LoginProvider,
                        info.ProviderKey, email);
                // No organization means a new account, which the portal's capture page creates
                // from the provider's tokens, so an id_token is required.
                if (organizations.IsNullOrEmpty())
                {
                    if (info.AuthenticationTokens.IsNullOrEmpty() ||
                        !info.AuthenticationTokens.Any(x => x.Name == "id_token"))
                    {
                        _logger.LogError(
                            "External login does not contain id_token for org creation, login provider {0}, loginkey {1}",
                            info.LoginProvider,
                            info.ProviderKey);
                        return RedirectToLoginError(UiErrorCode.InvalidExternalLoginInfo, returnUrl);
                    }

                    // Tokens are joined as "id_token=abc&access_token=def" and put after "#",
                    // which browsers do not send to the server.
                    var queryTokenString = string.Join("&", info.AuthenticationTokens
                        .Select(x => x.Name + "=" + x.Value).ToArray());
                    var redirectUrl =
                        _appSettings.PortalBaseURL + "/portal_/captureaccountuserdetails#" + queryTokenString;
                    return Redirect(redirectUrl);
                }
                else
                {
                    // Several organizations need a user choice; exactly one is used directly as
                    // the partition.
                    if (organizations.Count > 1)
                    {
                        return RedirectToOrganizationSelect(returnUrl);
                    }

                    partitionGlobalId = organizations[0].GlobalId;
                }
            }
            
            if(info.LoginProvider == "Windows.Scheme")
            {
                var domainName = DirectoryUtils.GetDomainName(info);
                var tenants = await _orchestratorAutoProvisionService.GetTenantsAsync(domainName, info.ProviderKey);

                if (partitionGlobalId.HasValue)
                {
                    // When a partition is known, only the tenant whose key equals that GUID's
                    // string form stays a candidate.
                    tenants = tenants.Where(t => t.Key == partitionGlobalId.Value.ToString()).ToList();
                }
                
                if (tenants.Count > 1)
                {
                    _logger.LogInformation(
                        "{numberOfTenants} has been found for the external provider. Redirecting to tenant selection.",
                        tenants.Count);
                    return RedirectToTenantSelect(returnUrl);
                }
                
                // A single tenant has the Windows login mapped into it by name before local users
                // are looked up; with none, lookup goes ahead unmapped.
                if (tenants.Count == 1)
                {
                    var tenantName = tenants.FirstOrDefault()!.Name;
                    await _orchestratorAutoProvisionService.MapLoginAsync(domainName, info.ProviderKey, tenantName);
                }
            }

            ApplicationUser[] externalUsers;
            try
            {
                // An InvalidOperationException from mapping is treated as an unknown partition.
                externalUsers = await _userService.MapExternalUserAuthAsync(info, partitionGlobalId);
            }
            catch (InvalidOperationException)
            {
                return RedirectToLoginError(UiErrorCode.PartitionNotFound, returnUrl);
            }

            // More than one local user means the login spans several tenants and the user must
            // pick one.
            if (externalUsers.Length > 1)
            {
                _logger.LogInformation("{numberOfUsers} has been found for the external provider. Redirecting to tenant selection.",
                    externalUsers.Length);
                return RedirectToTenantSelect(returnUrl);
            }

            var existingUser = externalUsers.FirstOrDefault();

            if (existingUser == null)
            {
                _logger.LogError("No local user has been found for external login {token} and tenancy {tenancy}",
                    info.AuthenticationTokens, partitionGlobalId);
                return RedirectToLoginError(UiErrorCode.UserIsNotPartOfPartition, returnUrl);
            }

            // Cloud users must have accepted their invitation to the account before they can sign
            // in to it.
            if (_environment.IsCloud() && !existingUser.InvitationAccepted)
            {
                _logger.LogError("User: {user} has not accept the invitation in account: {partitionGlobalId} yet.",
                    existingUser, 
                    partitionGlobalId);
                return RedirectToLoginError(UiErrorCode.InvitationNotAccepted, returnUrl);
            }

            // These stay outside the try so the audit and external sign-out below run on both
            // success and exception.
            UiSignInResult result = null;
            IActionResult actionResult;
            Exception exception = null;
            try
            {
                // Carries the numeric ext_idp_id, when present, into the signed-in session.
                var additionalClaims = BuildAdditionalClaims(info);
                result = await _signInManager.ExternalLoginSignInAsync(
                    info.LoginProvider,
                    existingUser,
                    false,
                    additionalClaims);

                if (result.Succeeded)
                {
                    // Claim update failures are logged only; the sign-in still succeeds.
                    var identityResult = await UpdateUserWithExternalClaimsAsync(info, existingUser);
                    if (identityResult.Errors.Any())
                    {
                        var errors = identityResult.Errors.Select(s => s.Code).ToArray();
                        _logger.LogError("Failed to update user claims {userId} with {provider}, error is {@errorCodes}",
                            existingUser.Id, info.LoginProvider, errors);
                    }

                    await _eventService.RaiseAsync(new UserLoginSuccessEvent(
                        info.LoginProvider,
                        info.ProviderKey,
                        existingUser.Id.ToString(),
                        existingUser.UserName,
                        true));

                    _logger.LogInformation("User logged in with {Name} provider.", info.LoginProvider);

                    // Links the external login to the user; an error here, such as a link that
                    // already exists, only logs a warning.
                    var addUserLoginResult = await _userManager.AddLoginAsync(existingUser, info);
                    if (addUserLoginResult.Errors.Any())
                    {
                        var errors = addUserLoginResult.Errors.Select(s => s.Code).ToArray();
                        _logger.LogWarning("Could not add user login to {userId} with {provider}, error is {@errorCodes}",
                            existingUser.Id, info.LoginProvider, errors);
                    }

                    // The URL is checked again here; an ArgumentException is caught below, audited
                    // and rethrown.
                    actionResult = Redirect(ValidateReturnUrl(returnUrl));
                }
                else if (result.IsLockedOut)
                {
                    _logger.LogInformation("User {userName} is locked out.", existingUser.UserName);
                    // With HideErrorCodesInUi set, lockout shows the generic masked code instead
                    // of its own.
                    var lockedOutErrorCode = _appSettings.HideErrorCodesInUi ? UiErrorCode.ExternalAuthenticationFailedMask : UiErrorCode.UserIsLockedOut;
                    actionResult = RedirectToLoginError(lockedOutErrorCode, returnUrl);
                }
                else if (result.RequiresTwoFactor)
                {
                    actionResult = RedirectToLoginError(UiErrorCode.UserLoginRequires2Factor, returnUrl);
                }
                else if (result.Error?.Code == UiIdentityErrorCodes.UserInactive ||
                         result.Error?.Code == UiIdentityErrorCodes.InvalidTenant)
                {
                    var disabledErrorCode = _appSettings.HideErrorCodesInUi ? UiErrorCode.ExternalAuthenticationFailedMask : UiErrorCode.UserIsDisabled;
                    actionResult = RedirectToLoginError(disabledErrorCode, returnUrl);
                }
                else
                {
                    _logger.LogWarning("Unknown user sign in error. Error is: {signInError}", result);
                    actionResult = RedirectToLoginError(UiErrorCode.UnknownError, returnUrl);
                }
            }
            catch (Exception e)
            {
                // Held back so the audit and cookie removal still happen before the exception
                // leaves.
                exception = e;
                actionResult = null;
            }

            // result is null here when the exception came before or during the sign-in call.
            await _auditService.AuditExternalLoginAttemptAsync(result, existingUser);
            // Removes the external cookie in every outcome, so later Tenants or Organizations
            // calls need a new challenge.
            await HttpContext.SignOutAsync(IdentityConstants.ExternalScheme);

            if (exception != null)
            {
                // Rethrows with the original stack trace kept.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
            }

            return actionResult;
        }

        [HttpGet]
        public async Task<IActionResult> Saml2RedirectCallback()
        {
            var result = await HttpContext.AuthenticateAsync(IdentityConstants.ExternalScheme);
            // Marks the external properties as coming from "Saml2" under the provider key item
            // that the external login lookup reads.
            result?.Properties?.Items.Add(LoginProviderKey, "Saml2");
            // The OrchestratorUrl setting is used as the return URL, and ValidateReturnUrl accepts
            // it without other checks.
            return await Callback(default, _appSettings.OrchestratorUrl);
        }

        /// <summary>
        /// True only when all hold: not cloud, a non-blank return URL, the Windows provider, an
        /// authorize context for the URL, a client with the SupportsWindowsGroups property and
        /// ForceWindowsTemporaryLogin on.
        /// </summary>
        private async Task<bool> IsTemporaryWindowsLoginAsync(string returnUrl, ExternalLoginInfo info)
        {
            if (_environment.IsCloud())
            {
                return false;
            }
            
            if (string.IsNullOrWhiteSpace(returnUrl) ||
                info.LoginProvider != "Windows.Scheme")
            {
                return false;
            }

            var context = await _is4Interaction.GetAuthorizationContextAsync(returnUrl);
            if (context is null)
            {
                return false;
            }

            var supportsWindowsGroups = await _clientService.ClientContainsPropertyAsync(context.ClientId, "SupportsWindowsGroups");
            if (!supportsWindowsGroups)
            {
                return false;
            }

            return _appSettings.ForceWindowsTemporaryLogin;
        }

        private string ValidateReturnUrl(string returnUrl)
        {
            if (string.IsNullOrEmpty(returnUrl))
            {
                // "~/" is an app-relative path, so Url.IsLocalUrl accepts it below.
                returnUrl = "~/";
            }

            //ignore returnUrl check for OUA backward compatibility since orchestrator doesn't not use the new flow
            if (string.Equals(returnUrl, _appSettings.OrchestratorUrl, StringComparison.InvariantCultureIgnoreCase))
            {
                return returnUrl;
            }

            //check if this is a valid local uri
            //workaround for url rewrite inside Iframe && reverse proxy scenarios
            if (!Url.IsLocalUrl(returnUrl) &&
                !_is4Interaction.IsValidReturnUrl(returnUrl))
            {
                _logger.LogError("Invalid return url {returnUrl} request", returnUrl);
                throw new ArgumentException("Invalid return URL");
            }

            return returnUrl;
        }

        private async Task<ExternalIdentityProvider> GetExternalIdentityProvider(int providerId)
        {
            var identityProvider = await _identityProviderService.GetAsync(providerId);
            if (identityProvider is null)
            {
                // An unknown provider id aborts the challenge with an exception, not a redirect.
                throw new Exception("External provider not supported");
            }

            return identityProvider;
        }

        private IList<Claim> BuildAdditionalClaims(ExternalLoginInfo info)
        {
            var claims = new List<Claim>();
            string idp = null;
            // Only an integer value is forwarded: "42" becomes a claim, "abc" or a missing item
            // adds nothing.
            if (info.AuthenticationProperties?.Items.TryGetValue("ext_idp_id", out idp) == true && int.TryParse(idp, out _))
            {
                claims.Add(new Claim("ext_idp_id", idp));
            }

            return claims;
        }

        /// <summary>
        /// In the result, each id_token claim named in ExternalClaimsToPersist appears under its
        /// mapped type, followed by selected fields of the user metadata JSON. Any failure only
        /// logs and returns what was collected so far.
        /// </summary>
        private IList<Claim> GetExternalIdTokenClaimsToPersist(ExternalLoginInfo info)
        {
            var claims = new List<Claim>();
            var idToken = info.AuthenticationTokens?.FirstOrDefault(x => x.Name == "id_token");

            if (idToken is null)
            {
                _logger.LogError("ExternalLoginInfo does not contain an id_token");
                return claims;
            }
            
            JwtSecurityToken token;
            try
            {
                // Only decodes the JWT to read its claims; an empty or malformed value throws
                // ArgumentException.
                token = new JwtSecurityToken(idToken.Value);
            }
            catch (ArgumentException)
            {
                _logger.LogError("id_token empty or invalid");
                return claims;
            }

            foreach (var claim in token.Claims)
            {
                // ExternalClaimsToPersist maps a token claim type to the stored claim type;
                // unlisted types are skipped.
                if (!UiClaims.ExternalClaimsToPersist.TryGetValue(claim.Type, out var claimType))
                {
                    continue;
                }

                claims.Add(new Claim(claimType, claim.Value));
            }
            
            var userInfoClaim = token.Claims
                .FirstOrDefault(c => c.Type == "https://cloudrpa/userinfo");
            if (userInfoClaim is null)
            {
                _logger.LogWarning("User metadata (claim type https://cloudrpa/userinfo) missing from id_token");
                return claims;
            }

            try
            {
                // The metadata claim holds a JSON object; any parse or field error is caught below
                // and leaves the claims collected so far.
                var userMetadata = JsonConvert.DeserializeObject<Dictionary<object, object>>(userInfoClaim.Value);

                void ReadUserMetadataField(string fieldName)
                {
                    if (userMetadata.TryGetValue(fieldName, out var fieldValue))
                    {
                        // Each listed field present in the object becomes a claim named after the
                        // field, with the value's text form.
                        claims.Add(new Claim(fieldName, fieldValue.ToString()));
                    }
                }
                
                ReadUserMetadataField("country");
                ReadUserMetadataField("marketingConditionAccepted");
                ReadUserMetadataField("termsAndConditionsAccepted");
                ReadUserMetadataField("firstName");
                ReadUserMetadataField("lastName");
                ReadUserMetadataField("companyName");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error deserializing user metadata from id_token");
            }

            return claims;
        }

        private async Task SignInTemporaryWindowsUser(ExternalLoginInfo info)
        {
            _logger.LogInformation("Temporary sign in AD user on different scheme.");
            // The principal for the temporary scheme is built from the external login by the
            // profile service.
            var windowsTempLoginUser = _profileService.GetWindowsTempLoginPrincipal(info);
            await HttpContext.SignInAsync("windowsTempLogin", windowsTempLoginUser,
                new AuthenticationProperties());
            // The external cookie is dropped here because this path returns before Callback's own
            // sign-out.
            await HttpContext.SignOutAsync(IdentityConstants.ExternalScheme);
            await _auditService.AuditADLoginAttempt(info.ProviderKey);
        }

        private async Task<IdentityResult> UpdateUserWithExternalClaimsAsync(
            ExternalLoginInfo info,
            ApplicationUser user)
        {
            // Outside the cloud, stored attributes and claims are left as they are and success is
            // reported.
            if (!_environment.IsCloud())
            {
                return IdentityResult.Success;
            }
            
            var claims = GetExternalIdTokenClaimsToPersist(info);
            _logger.LogDebug("Found the following claims to persist: {claims}.", claims);

            // Must run before the upsert: it writes the email and name claims onto the user and
            // removes them from the list, so they are not also stored as claims.
            await UpdateFirstClassUserAttrAsync(user, claims);
            
            var result = await _userManager.UpsertUserClaimsAsync(user, claims);
            return result;
        }
        
        private async Task UpdateFirstClassUserAttrAsync(ApplicationUser user, IList<Claim> claims)
        {
            var emailConfirmedClaim = GetClaim("email_verified");
            var firstNameClaim = GetClaim("firstName");
            var lastNameClaim = GetClaim("lastName");
            var nameClaim = GetClaim("name");
            
            var hasUpdates = false;
            // email_verified is parsed with bool.Parse ("true"/"false" in any case), and the user
            // is saved only when it differs from the stored flag.
            if (emailConfirmedClaim != null && !emailConfirmedClaim.Value.IsNullOrEmpty()
                                            && user.EmailConfirmed != bool.Parse(emailConfirmedClaim.Value))
            {
                user.EmailConfirmed = bool.Parse(emailConfirmedClaim.Value);
                hasUpdates = true;
            }

            // Names come from the provider only on the first login; later edits to the user's name
            // are not overwritten.
            if (user.IsFirstLogin)
            {
                (var name, var surname) = GetNames(firstNameClaim, lastNameClaim, nameClaim);
                // An empty parsed name keeps the existing value, so a missing name claim never
                // blanks the field.
                user.Name = name.IsNullOrEmpty() ? user.Name : name;
                user.Surname = surname.IsNullOrEmpty() ? user.Surname : surname;
                user.IsFirstLogin = false;
                hasUpdates = true;
            }

            if (hasUpdates)
            {
                var result = await _userService.UpdateUserAsync(user, null);
                if (!result.Succeeded)
                {
                    _logger.LogError(
                        "Failed to update user: {userId}`s first class attributes. Errors: {errors}.",
                        user.Id, result.Errors);
                }
            }

            // Removing a claim that was not found is a no-op, so all four removals are safe to
            // attempt.
            claims.Remove(emailConfirmedClaim);
            claims.Remove(firstNameClaim);
            claims.Remove(lastNameClaim);
            claims.Remove(nameClaim);
            
            Claim GetClaim(string claimName)
            {
                // Assumes at most one claim of each type; SingleOrDefault throws if the list holds
                // two.
                var claim = claims.SingleOrDefault(x => x.Type == claimName);
                if (claim == null)
                {
                    _logger.LogWarning("Cannot find claim: " + claimName + ".");
                }

                return claim;
            }
        }

        /// <summary>
        /// Separate first and last name claims win; otherwise the full name is split on spaces.
        /// </summary>
        private (string name, string surname) GetNames(Claim firstNameClaim, Claim lastNameClaim, Claim nameClaim)
        {
            (string name, string surname) parsedNames;
            if (firstNameClaim == null && lastNameClaim == null)
            {
                // "Ada Lovelace King" gives ("Ada", "Lovelace") and drops the rest; "Ada" gives
                // ("Ada", null).
                var splitNameClaim = nameClaim?.Value?.Split(' ');
                if (splitNameClaim == null || splitNameClaim.Length == 0)
                {
                    parsedNames = (null, null);
                } else if (splitNameClaim.Length == 1)
                {
                    parsedNames = (splitNameClaim[0], null);
                }
                else
                {
                    parsedNames = (splitNameClaim[0], splitNameClaim[1]);
                }
            }
            else
            {
                // Either part may be null when only one of the two claims exists.
                parsedNames = (firstNameClaim?.Value, lastNameClaim?.Value);
            }

            return parsedNames;
        }
        
        /// <summary>
        /// Hack for Auth0 passwordless login since auth0 redirect uses the returnUrl as state, and it is lost
        /// </summary>
        private void AddAdditionalChallengeParameters(
            AuthenticationProperties properties,
            ExternalIdentityProvider externalIdp,
            string returnUrl)
        {
            // Gets its return URL from Challenge after validation; nothing is added without a URL,
            // properties and provider.
            if (returnUrl.IsNullOrEmpty() || properties is null || externalIdp is null)
            {
                return;
            }

            var queryIndex = returnUrl.IndexOf("?");
            if (queryIndex == -1)
            {
                return;
            }

            // For "/connect/authorize/callback?client_id=x&login_hint=y" this yields
            // "client_id=x&login_hint=y".
            var queryString = returnUrl.Substring(queryIndex + 1);
            _logger.LogDebug("Trying to find additional challenge parameters from: {queryString}", queryString);

            IDictionary<string, string> challengeParameters = null;
            // Only a provider whose display name is "Auth0" gets extra parameters; every other
            // provider gets none.
            switch (externalIdp.DisplayName)
            {
                case "Auth0":
                    challengeParameters = GetAuth0ChallengeParameters(queryString);
                    break;
            }

            if (challengeParameters is null || challengeParameters.Count <= 0)
            {
                return;
            }

            _logger.LogDebug("Found additional challenge parameters: {challengeParams}", challengeParameters);
            // Stored in the authentication properties under this name so they travel with the
            // challenge.
            properties.SetParameter("OpenId_ChallengeParameters", challengeParameters);
        }

        private static IDictionary<string, string> GetAuth0ChallengeParameters(string returnUrl)
        {
            var challengeParams = new Dictionary<string, string>();
            // ParseNullableQuery returns null for an empty query, which gives an empty dictionary.
            var queryPairs = QueryHelpers.ParseNullableQuery(returnUrl);
            if (queryPairs is null)
            {
                return challengeParams;
            }

            // Only keys listed in the Auth0 challenge parameter constants are copied, each with
            // its value as a single string.
            foreach (var key in Constants.Auth0Idp.ChallengeParameters.Where(queryPairs.ContainsKey))
            {
                challengeParams.Add(key, queryPairs[key]);
            }

            return challengeParams;
        }
    }
}
