/*
 * Handles cookie authentication events so that unauthenticated API calls get a status code instead
 * of a login redirect, and so that the cookie principal is checked again on each validation.
 * Checks run in a fixed order: the tenant claim against the operation context tenant and its
 * soft-delete state, then the user claim and roles, then token expiry for the user-session
 * endpoint only, then licensing for the authenticate and user-data endpoints only. A failed check
 * rejects the principal and signs out of the "TMH.AUTH.COOKIE" scheme. A refreshed token or a
 * newly granted license changes claims on the "tmh" identity in place and asks for the cookie to
 * be reissued.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class TMCookieAuthenticationEvents : CookieAuthenticationEvents
    {
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IUserAuthService _authService;
        private readonly Common.Configurations.PlatformConfiguration _platformConfiguration;
        private readonly Platform.Abstractions.Services.ILicensingService _licensingService;
        private readonly ILogger<TMCookieAuthenticationEvents> _logger;
        private readonly ITenantService _tenantService;
        private readonly Platform.Abstractions.Services.IOAuthService _oAuthService;
        /// <summary>
        /// These paths are matched with StartsWithSegments, which compares whole segments:
        /// "/api/userauth/authenticate/x" matches, but "/api/userauth/authenticatex" does not.
        /// </summary>
        private const string AuthenticateApiSegment = "/api/userauth/authenticate";
        private const string UserDataApiSegment = "/api/userauth/userdata";
        private const string UserSessionApiSegment = "/api/usersessions/usersession";

        public TMCookieAuthenticationEvents(IOperationContextAccessor operationContextAccessor,
            IUserAuthService authService,
            IOptions<Common.Configurations.PlatformConfiguration> platformConfiguration,
            Platform.Abstractions.Services.ILicensingService licensingService,
            ILogger<TMCookieAuthenticationEvents> logger,
            ITenantService tenantService,
            Platform.Abstractions.Services.IOAuthService oAuthService)
        {
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _platformConfiguration = platformConfiguration.Value ?? throw new ArgumentNullException(nameof(platformConfiguration));
            _licensingService = licensingService ?? throw new ArgumentNullException(nameof(licensingService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _tenantService = tenantService ?? throw new ArgumentNullException(nameof(tenantService));
            _oAuthService = oAuthService;
        }

        #region override
        /// <summary>
        /// The base redirect is never called. Non-API paths keep their response unchanged, and API
        /// paths other than authenticate get a 401.
        /// </summary>
        public override Task RedirectToLogin(RedirectContext<CookieAuthenticationOptions> context)
        {
            if (context.Request.Path.StartsWithSegments("/api"))
            {
                // The authenticate endpoint is excluded, so an unauthenticated call to it keeps
                // whatever status it already has.
                if (!IsAuthenticateApiRequest(context.Request))
                {
                    //This is done in order to not override the exception status code.
                    if (context.Response.StatusCode == StatusCodes.Status200OK)
                    {
                        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    }
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Rejection returns early at each stage. Later stages, such as token refresh and license
        /// checks, only run for a principal whose tenant and user are valid.
        /// </summary>
        public override async Task ValidatePrincipal(CookieValidatePrincipalContext context)
        {
            var tenantValidation = await ValidateTenantAsync(context.Principal);
            if (!tenantValidation.isValid)
            {
                await RejectPrincipalAsync(context, tenantValidation.reason);
                return;
            }
            var userValidation = await ValidateUser(context.Principal, tenantValidation.tenantId);
            // The default of (false, false) means an invalid user skips the token refresh and
            // never asks for sign-out on that ground.
            var renewTokenExpiry = (isSessionRefreshed: false, shouldSignOut: false);
            if (userValidation.isValid)
            {
                renewTokenExpiry = await ValidateTokenExpiryAsync(context);
            }
            // When only shouldSignOut is set, userValidation.reason is empty, so the rejection is
            // not logged.
            if (!userValidation.isValid || renewTokenExpiry.shouldSignOut)
            {
                await RejectPrincipalAsync(context, userValidation.reason);
                return;
            }

            // The && short-circuits, so the licensing service is queried only for authenticate or
            // user-data requests.
            var renewLicense = ShouldVerifyLicenseStatus(context.Request) && await VerifyAndApplyUserLicenseAsync(context);
            if (renewTokenExpiry.isSessionRefreshed || renewLicense)
            {
                if (renewLicense)
                {
                    _logger.LogInformation("Replacing the principal and updating the license claim in Auth cookie");
                }
                if (renewTokenExpiry.isSessionRefreshed)
                {
                    _logger.LogInformation("Updating the auth cookie with new expiry post refreshing the token");
                }
                // The same principal is passed back because its "tmh" identity was changed in
                // place. ShouldRenew makes the cookie handler issue a new cookie with the updated
                // claims.
                context.ReplacePrincipal(context.Principal!);
                context.ShouldRenew = true;
            }
        }

        /// <summary>
        /// Returns (true, false) when the token was refreshed and the expiry claim replaced, and
        /// (false, true) when a refresh was needed but failed. Otherwise it returns (false, false),
        /// including when the path, the "tmh" identity, the session id or the expiry claim is
        /// absent.
        /// </summary>
        private async ValueTask<(bool isSessionRefreshed, bool shouldSignOut)> ValidateTokenExpiryAsync(CookieValidatePrincipalContext context)
        {
            if (!ShouldValidateTokenExpiry(context.Request))
                return (false, false);

            var claimsIdentity = context.Principal?.Identities?.FirstOrDefault(x => x.AuthenticationType.Equals("tmh", StringComparison.InvariantCulture));
            // Scopes the operation context to this principal, so the session id below is read from
            // the cookie's own user. The scope is disposed when the method returns.
            using var _ = _operationContextAccessor.SetScoped(c => c.WithUser(context.Principal!));
            var sessionId = _operationContextAccessor.OperationContext?.UserContext?.UserSessionId;
            if (claimsIdentity is not null && sessionId.HasValue
                && sessionId.Value != Guid.Empty)
            {
                var tokenExpiry = claimsIdentity.Claims.FirstOrDefault(i => i.Type == ClaimTypes.Expiration);

                if (tokenExpiry?.Value is not null && !string.IsNullOrWhiteSpace(tokenExpiry?.Value))
                {
                    // The claim holds Unix seconds. With TokenTimeoutOffsetMinutes = 5 and an
                    // expiry 3 minutes away, 3 < 5 triggers a refresh. An expiry already in the
                    // past gives a negative difference and also refreshes.
                    var existingExpiry = FromUnixToUtcDatetime(Convert.ToInt64(tokenExpiry.Value));
                    if ((existingExpiry - DateTime.UtcNow) < TimeSpan.FromMinutes(_platformConfiguration.TokenTimeoutOffsetMinutes))
                    {
                        var tokenResponse = await _oAuthService.RefreshTokenAsync(sessionId.Value, _operationContextAccessor.OperationContext.CancellationToken);

                        // ExpiresIn is in seconds from now. For example, 3600 stores now + 1 hour
                        // as a Unix-seconds Expiration claim, replacing the old one.
                        if (tokenResponse is not null && tokenResponse.ExpiresIn > 0)
                        {
                            claimsIdentity.RemoveClaim(tokenExpiry);
                            var expiryTime = DateTimeOffset.UtcNow.AddSeconds(tokenResponse.ExpiresIn);
                            claimsIdentity.AddClaim(new Claim(ClaimTypes.Expiration, expiryTime.ToUnixTimeSeconds().ToString()));

                            return (true, false);
                        }

                        // A null response or a non-positive ExpiresIn counts as a failed refresh,
                        // and the caller signs the user out.
                        return (false, true);
                    }
                }
            }

            return (false, false);
        }

        /// <summary>
        /// Returns the parsed "tm.tid" tenant id, or a rejection reason when it is missing,
        /// unparsable, different from the context tenant or soft-deleted.
        /// </summary>
        private async Task<(bool isValid, string reason, Guid tenantId)> ValidateTenantAsync(ClaimsPrincipal userPrincipal)
        {
            var tenantId = userPrincipal.FindFirstValue("tm.tid");
            if (string.IsNullOrWhiteSpace(tenantId) || !Guid.TryParse(tenantId, out var tenantIdValue))
                return (false, "Claim [tm.tid] is missing", default);

            // When the context has no tenant key, the mismatch check is skipped, and the
            // soft-delete lookup is skipped too because of the short-circuit below.
            var contextTenantKey = _operationContextAccessor.OperationContext.TenantKey;
            if (contextTenantKey != null && tenantIdValue != contextTenantKey)
            {
                return (false, $"Cookie tenant [{tenantIdValue}] is different than context tenant [{contextTenantKey}]", default);
            }

            var isSoftDeleted = contextTenantKey.HasValue && await _tenantService.IsTenantSoftDeletedAsync(tenantIdValue);
            var isValid = !isSoftDeleted;
            return isValid ? (isValid, string.Empty, tenantIdValue) : (isValid, $"Tenant [{tenantIdValue}] not found]", tenantIdValue);
        }

        /// <summary>
        /// A principal with no role claims is rejected only if the user service reports the user as
        /// active. An inactive user without roles passes this check.
        /// </summary>
        private async Task<(bool isValid, string reason)> ValidateUser(ClaimsPrincipal userPrincipal, Guid tenantId)
        {
            var userId = userPrincipal.FindFirstValue("tm.uid");
            if (string.IsNullOrWhiteSpace(userId) || !Guid.TryParse(userId, out var userIdValue))
            {
                return (false, "Claim [tm.uid] is missing");
            }
            string[] userRoles = (from c in userPrincipal.Claims
                                  where c.Type == ClaimTypes.Role
                                  select c.Value)
                                 .ToArray();
            if (!userRoles.Any())
            {
                // Scopes the operation context to the cookie's tenant only for the duration of the
                // active-user lookup.
                using var _ = _operationContextAccessor.SetScoped(c => c.WithTenant(tenantId));
                var isUserActive = await _authService.IsUserActiveAsync(userIdValue);
                if (isUserActive)
                {
                    return (false, "User is active but has no role claims in cookie");
                }
            }
            return (true, string.Empty);
        }
        /// <summary>
        /// Blank reasons are not logged. Signing out of "TMH.AUTH.COOKIE" clears the cookie as well
        /// as rejecting the principal for this request.
        /// </summary>
        private async Task RejectPrincipalAsync(CookieValidatePrincipalContext context, string reason)
        {
            if (!string.IsNullOrWhiteSpace(reason))
            {
                _logger.LogInformation($"Invalidating cookie. Reason: {reason}");
            }
            context.RejectPrincipal();
            await context.HttpContext.SignOutAsync("TMH.AUTH.COOKIE");
        }

        private bool IsAuthenticateApiRequest(HttpRequest request)
        {
            return request.Path.StartsWithSegments(AuthenticateApiSegment);
        }

        private bool ShouldVerifyLicenseStatus(HttpRequest request)
        {
            return IsAuthenticateApiRequest(request) || request.Path.StartsWithSegments(UserDataApiSegment);
        }

        private bool ShouldValidateTokenExpiry(HttpRequest request)
        {
            return request.Path.StartsWithSegments(UserSessionApiSegment);
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Reads the value as seconds since the Unix epoch and returns it as a UTC DateTime.
        /// </summary>
        private DateTime FromUnixToUtcDatetime(long seconds) => DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        /// <summary>
        /// Returns true only when the user context was unlicensed, the licensing service starts a
        /// session successfully, and a "tmh" identity exists to receive the licensedUser role
        /// claim.
        /// </summary>
        private async Task<bool> VerifyAndApplyUserLicenseAsync(CookieValidatePrincipalContext context)
        {
            var licenseStatusChangedToLicensed = false;
            using var _ = _operationContextAccessor.SetScoped(c => c.WithUser((context as CookieValidatePrincipalContext).Principal!));
            var sessionId = _operationContextAccessor.OperationContext?.UserContext?.UserSessionId;
            // Skipped when there is no session id or when platform licensing is not enabled, so
            // the result stays false.
            if (!sessionId.IsNullOrEmpty() && _platformConfiguration.IsPlatformLicensingEnabled())
            {
                // IsLicensed comes from the user context built from this principal, so a cookie
                // that already carries the license does not start another session.
                var isLicensed = _operationContextAccessor.OperationContext.UserContext.IsLicensed;
                if (!isLicensed && sessionId.HasValue)
                {
                    // The session is started before the identity is looked up, so a principal
                    // without a "tmh" identity still triggers the licensing call but gets no
                    // claim.
                    isLicensed = await _licensingService.StartUserSessionAsync(sessionId.Value);
                    var claimsIdentity = (context as CookieValidatePrincipalContext).Principal?.Identities?.FirstOrDefault(x => x.AuthenticationType.Equals("tmh", StringComparison.InvariantCulture));
                    if (claimsIdentity is not null && isLicensed)
                    {
                        var userId = (context as CookieValidatePrincipalContext).Principal.FindFirst("tm.uid");
                        _logger.LogInformation($"Applying user licensing for {userId}: {isLicensed}");
                        _logger.LogDebug($"adding role licensedUser to claims for user: {userId}");
                        claimsIdentity.AddClaim(new(ClaimTypes.Role, "licensedUser"));
                        licenseStatusChangedToLicensed = true;
                    }
                }
            }
            return licenseStatusChangedToLicensed;
        }
        #endregion
    }
}
