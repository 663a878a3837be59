/*
 * Issues JWT access tokens for two kinds of caller, and both end in the inherited GenerateToken.
 * Both paths first call ValidateScope and GetApplicationSettings for the client id, then resolve a
 * user and that user's tenant key, and then build claims. The internal path uses the user and
 * tenant of the current ABP session and emits subject, email and name claims. The robot path
 * resolves a user from the client secret through the robot authenticator and the user service, and
 * emits a robot-user-id claim instead. In both paths the tenant claim is an empty string when
 * there is no tenant.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Security.IdentityProvider.Dto;
using UiPath.Orchestrator.Security.IdentityProvider.Model;
using System;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Application.Robot.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    public class ClientCredentialsTokenIssuer : TokenIssuer
    {
        private readonly IUserService _userService;
        private readonly IAbpSession _abpSession;
        private readonly IRobotAuthenticator _robotAuthenticator;
        private readonly ITenantManager _tenantManager;

        public ClientCredentialsTokenIssuer(
            IAbpSession abpSession,
            IUserService userService,
            IRobotAuthenticator robotAuthenticator,
            ITenantManager tenantManager,
            IdentityProviderSettings settings) : base(settings)
        {
            _userService = userService;
            _abpSession = abpSession;
            _robotAuthenticator = robotAuthenticator;
            _tenantManager = tenantManager;
        }

        /// <summary>
        /// Scope and client checks run before any user lookup, so a bad request fails without
        /// touching the user service.
        /// </summary>
        public override async Task<AccessToken> GetAccessTokenInternalAsync(AccessTokenRequestDto accessTokenRequest)
        {
            ValidateScope(accessTokenRequest.Scope);
            ClientApplicationSettings applicationSettings = GetApplicationSettings(accessTokenRequest.ClientId);

            var claims = new ClaimsIdentity();
            var user = await _userService.GetCurrentUser();
            if (user == null)
            {
                // A call with no current user ends here with a TokenIssuerException and never
                // reaches token generation.
                throw new TokenIssuerException(LocalizableMessage.Create("Identity_NoValidUserException").ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // The tenant comes from the session, not from the user. A host session, with TenantId
            // null, gets an empty uip_tid claim.
            var userTenantKey = _abpSession.TenantId == null ? string.Empty : await GetTenantKey(_abpSession.TenantId.Value);
            claims.AddClaims(new[]
            {
                new Claim(IdentityProviderConstants.ClaimTypes.UiPathTenantId, userTenantKey),
                new Claim(IdentityProviderConstants.ClaimTypes.Subject, user.Key.ToString()),
                new Claim(IdentityProviderConstants.ClaimTypes.Email, user.EmailAddress),
                new Claim(IdentityProviderConstants.ClaimTypes.Name, user.FullName),
            });

            // The expiry in seconds comes from the client application's configured
            // JwtExpirationInSeconds. Scope and client id are passed through as given.
            return GenerateToken(claims, accessTokenRequest.Scope, accessTokenRequest.ClientId, applicationSettings.JwtExpirationInSeconds);
        }

        public override async Task<AccessToken> GetAccessTokenAsync(AccessTokenRequestDto accessTokenRequest)
        {
            ValidateScope(accessTokenRequest.Scope);
            ClientApplicationSettings applicationSettings = GetApplicationSettings(accessTokenRequest.ClientId);

            // Throws BadRequestException when the secret does not resolve to a robot user, so no
            // later line sees a null user.
            var user = await GetUserForRobot(accessTokenRequest.ClientSecret);
            // UiUser is cast to AbpUserBase to read TenantId. This path uses the user's own
            // tenant, not the session's.
            var userTenantKey = ((AbpUserBase)user).TenantId == null ? string.Empty : await GetTenantKey(((AbpUserBase)user).TenantId.Value);
            var claims = new ClaimsIdentity(new[]
            {
                new Claim(IdentityProviderConstants.ClaimTypes.RobotUserId, user.Key.ToString()),
                new Claim(IdentityProviderConstants.ClaimTypes.UiPathTenantId, userTenantKey)
            });

            return GenerateToken(claims, accessTokenRequest.Scope, accessTokenRequest.ClientId, applicationSettings.JwtExpirationInSeconds);
        }

        /// <summary>
        /// An unknown tenant id gives an empty key, not an exception.
        /// </summary>
        private async Task<string> GetTenantKey(int tenantId)
        {
            var tenant = await _tenantManager.GetByIdAsync(tenantId);
            return tenant != null ? tenant.Key : string.Empty;
        }

        private async Task<UiUser> GetUserForRobot(string clientSecret)
        {
            // The secret is checked in two steps. First a login context must exist for it. Then a
            // user must exist whose external login has provider "Robot" and a key equal to the
            // same secret, within the tenant of that context.
            RobotLoginContext loginContext = await _robotAuthenticator.GetLoginContextAsync(clientSecret);
            if (loginContext != null)
            {
                var user = await _userService.GetByExternalLoginAsync(loginContext.TenantId, "Robot", clientSecret);
                if (user != null)
                {
                    return user;
                }
            }

            // One error covers both failures, whether there is no login context or no matching
            // user.
            throw new BadRequestException(
                Resources.Enums.ErrorCode.BadRequest,
                LocalizableMessage.Create("Identity_InvalidClientSecret"));
        }
    }
}
