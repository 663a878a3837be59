/*
 * Refreshes a user session's tokens and fetches password-grant tokens through the OAuth client.
 * Each remote call is wrapped in Retry.IfThrowsAsync, and any failure becomes a logged null
 * result. The refresh path loads the session and requests new tokens with its stored refresh
 * token. It then checks the new access token's signature, issuer and audience against the identity
 * server's OpenID configuration, and only after that stores both tokens on the session. The OpenID
 * configuration comes through the shared platform cache under a fixed key, so validation fetches
 * it only on a cache miss.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authentication;

namespace UiPath.TestManagementHub.Platform.Services;

public class OAuthService : IOAuthService
{
    private readonly IOAuthClient _httpClient;
    private readonly IUserSessionService _userSessionService;
    private readonly ILogger<OAuthService> _logger;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IdentityServerConfiguration _identityConfig;
    private readonly IPlatformCache _platformCache;

    public OAuthService(
        IOAuthClient httpClient,
        IUserSessionService userSessionService,
        IOptions<IdentityServerConfiguration> identityConfig,
        IOperationContextAccessor operationContextAccessor,
        ILogger<OAuthService> logger,
        IPlatformCache platformCache)
    {
        _httpClient = httpClient;
        _userSessionService = userSessionService;
        _logger = logger;
        _operationContextAccessor = operationContextAccessor;
        // This is null when the options wrapper is null; ValidateTokenAsync then throws, and
        // RefreshTokenAsync catches and logs that.
        _identityConfig = identityConfig?.Value;
        _platformCache = platformCache;
    }

    public async Task<AccessTokenResponseDto> RefreshTokenAsync(
        Guid sessionId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // The session is loaded first because its stored refresh token drives the request.
            var userSession = await _userSessionService.GetById(sessionId, true);

            var tokenResponse = await Retry.IfThrowsAsync(async () =>
            {
                // A missing session still sends a null refresh token; the null check below then
                // discards whatever comes back.
                return await _httpClient.RefreshTokenAsync(userSession?.RefreshToken, cancellationToken);
            }, _logger);

            // A null on either side ends the refresh with null, before any validation or storing.
            if (userSession is null || tokenResponse is null)
            {
                return null;
            }

            // An invalid token throws here, which skips StoreTokens so the session keeps its old
            // tokens; the catch turns this into a null result.
            await ValidateTokenAsync(tokenResponse.AccessToken);

            // Both tokens are written back along with the current correlation id, so the stored
            // refresh token follows the latest response.
            await _userSessionService.StoreTokens(new UpdateSessionTokens()
            {
                AccessToken = tokenResponse.AccessToken,
                RefreshToken = tokenResponse.RefreshToken, 
                Id = sessionId,
                CorrelationId = _operationContextAccessor.OperationContext.CorrelationId
            });
            // Only the expiry and the access token go back to the caller; the refresh token stays
            // in the session store.
            return new AccessTokenResponseDto()
            {
                ExpiresIn = tokenResponse.ExpiresIn,
                AccessToken = tokenResponse.AccessToken
            };
        }
        catch (Exception ex)
        {
            // Every exception, whether from exhausted retries, validation or storage, ends as a
            // logged error and a null return instead of a throw.
            _logger.LogError(ex, "Error occured while refreshing the token");
        }

        return null;
    }

    public async Task<AccessTokenResponseDto> AuthenticateWithPasswordGrantAsync(
        PasswordGrantRequest passwordGrantRequest,
        CancellationToken cancellationToken = default)
{
    try
    {
        // Unlike the refresh path, this result is returned without validation and nothing is
        // stored.
        return await Retry.IfThrowsAsync(async () =>
        {
            return await _httpClient.AuthenticateWithPasswordGrantAsync(passwordGrantRequest, cancellationToken);
        }, _logger);
    }
    catch (Exception ex)
    {
        _logger.LogError(ex, "Error occured while fetching the ROPC token");
    }

    return null;
}

    protected virtual async Task ValidateTokenAsync(string token)
    {
        // The discovery address is the authority with any trailing slash trimmed plus the
        // well-known path, so "/identity/" becomes "/identity/.well-known/openid-configuration".
        var configManager = new ConfigurationManager<OpenIdConnectConfiguration>(
            _identityConfig.Authority.TrimEnd('/') + "/.well-known/openid-configuration",
            new OpenIdConnectConfigurationRetriever());

        // The configuration is cached under the key "OAuthService" for two hours, so a manager is
        // built on every call but fetched from only on a miss; if the cache yields null, reading
        // SigningKeys below throws.
        OpenIdConnectConfiguration openIdConfig = await Retry.IfThrowsAsync(async () =>
            await _platformCache.GetValueAsync(nameof(OAuthService),
                fetch: configManager.GetConfigurationAsync, cacheExpiryInHours: 2));

        var validator = new UserTokenHandler();

        // The returned principal and validated token are discarded, so only a thrown exception
        // signals failure; the audience list accepts both the mixed-case and the lower-case
        // spelling of the API name.
        _ = validator.ValidateToken(token, new TokenValidationParameters()
        {
            ValidIssuer = _identityConfig.Authority,
            ValidateIssuer = true,
            IssuerSigningKeys = openIdConfig.SigningKeys,
            ValidAudiences = new[] { "IdentityServerApi", "IdentityServerApi".ToLower() }
        }, out _);
    }
}
