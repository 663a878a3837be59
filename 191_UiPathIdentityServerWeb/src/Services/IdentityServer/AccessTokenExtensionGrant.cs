/*
 * Implements a custom "accessTokenDelegation" grant. With it, a client trades an existing access
 * token, sent in the "token" form field, for a new token issued to the same user. ValidateAsync
 * reads the field and passes it with the requesting client to ValidateAccessTokenAsync. That
 * method decodes the JWT without checking it and requires its client_id to match the client's
 * DelegationClientId property before running full token validation. On success the validated sub
 * claim becomes the subject. Each failure sets an error result and returns early.
 */
using IdentityServer4.Validation;
using System;
using System.Linq;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using IdentityServer4.Models;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Services;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    public class AccessTokenExtensionGrant : IExtensionGrantValidator
    {
        private const string TokenFieldName = "token";
        private const string TokenSubName = "sub";
        private readonly ITokenValidator _validator;
        private readonly Microsoft.Extensions.Logging.ILogger<AccessTokenExtensionGrant> _logger;

        public AccessTokenExtensionGrant(ITokenValidator validator,
            Microsoft.Extensions.Logging.ILogger<AccessTokenExtensionGrant> logger)
        {
            _validator = validator;
            _logger = logger;
        }

        /// <summary>
        /// The grant_type value clients send to select this validator; it is also recorded as the
        /// authentication method of the issued token.
        /// </summary>
        public string GrantType => "accessTokenDelegation";
        
        public async Task ValidateAsync(ExtensionGrantValidationContext context)
        {
            var accessTokenString = context.Request.Raw.Get(TokenFieldName);
            if (string.IsNullOrEmpty(accessTokenString))
            {
                _logger.LogInformation("Found no access_token in token field.");
                context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant);
                return;
            }

            var accessTokenValidationResult = await ValidateAccessTokenAsync(context.Request.Client, accessTokenString);
            if (accessTokenValidationResult.IsError)
            {
                _logger.LogWarning("Provided access_token is invalid. Error is {error}. Description {description}",
                    accessTokenValidationResult.Error, accessTokenValidationResult.ErrorDescription);
                context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant);
                return;
            }

            // Reads sub from the claims the validator returned, not from the raw decoded JWT.
            var userId = accessTokenValidationResult.Claims.FirstOrDefault(c => c.Type == TokenSubName)?.Value;
            if (string.IsNullOrEmpty(userId))
            {
                _logger.LogInformation("Found no sub claim in access_token.");
                context.Result = new GrantValidationResult(TokenRequestErrors.InvalidRequest);
                return;
            }

            context.Result = new GrantValidationResult(
                subject: userId,
                authenticationMethod: GrantType);
        }

        private async Task<TokenValidationResult> ValidateAccessTokenAsync(Client client, string userAccessToken)
        {
            // One shared error result covers both a token without client_id and a client_id
            // mismatch.
            var invalidConfigurationResult = new TokenValidationResult
            {
                IsError = true,
                Error = "Invalid Configuration"
            };

            // ReadJwtToken only decodes the token and checks neither signature nor lifetime. Input
            // that is not a well-formed JWT makes it throw instead of returning an error result.
            var jwt = new JwtSecurityTokenHandler().ReadJwtToken(userAccessToken);

            var userAccessTokenClientId = jwt.Claims.FirstOrDefault(c => c.Type == "client_id")?.Value;
            if (string.IsNullOrWhiteSpace(userAccessTokenClientId))
            {
                return invalidConfigurationResult;
            }

            // Example: a client with property DelegationClientId = "portal" accepts a token whose
            // client_id is "Portal", since the comparison ignores case. A client without the
            // property, or with a blank value, gets null and is rejected.
            var delegationClientId = client.Properties.TryGetValue("DelegationClientId", out var idValue) &&
                                     !string.IsNullOrWhiteSpace(idValue)
                ? idValue
                : null;

            if (delegationClientId == null || !string.Equals(delegationClientId, userAccessTokenClientId, StringComparison.InvariantCultureIgnoreCase))
            {
                return invalidConfigurationResult;
            }

            // Only past the client_id check is the token given to IdentityServer's validator,
            // which verifies signature, lifetime and the rest.
            return await _validator.ValidateAccessTokenAsync(userAccessToken);
        }
    }

}
