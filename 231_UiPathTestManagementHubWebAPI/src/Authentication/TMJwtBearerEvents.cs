/*
 * After a JWT bearer token passes validation, the user auth service authenticates and updates the
 * principal, and the raw token is stored on the operation context. Two claims are then added:
 * "tm.bypscpval", set from the client id, and the licensedUser role. Any exception in these steps
 * is logged and fails the authentication.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using System.IdentityModel.Tokens.Jwt;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class TMJwtBearerEvents : JwtBearerEventsBase
    {
        private readonly IUserAuthService _userAuthService;
        private readonly ILogger<TMJwtBearerEvents> _logger;
        private readonly IOperationContextAccessor _operationContextAccessor;

        public TMJwtBearerEvents(IUserAuthService userAuthService, ILogger<TMJwtBearerEvents> logger, IOperationContextAccessor operationContextAccessor)
        {
            _userAuthService = userAuthService ?? throw new ArgumentNullException(nameof(userAuthService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        }

        public override async Task TokenValidated(TokenValidatedContext context)
        {
            try
            {
                await _userAuthService.AuthenticateUserPrincipalAsync(context.Principal);

                // The cast gives null when the token is not a JwtSecurityToken, and then a null
                // access token is stored.
                JwtSecurityToken? token = context.SecurityToken as JwtSecurityToken;
                _operationContextAccessor.OperationContext.WithAccessToken(token?.RawData);

                await _userAuthService.InferAdminRoleAndUpdateUserAsync(context.Principal);
                var clientId = context?.Principal?.FindFirstValue("client_id");
                var claimsIdentity = (ClaimsIdentity)context.Principal.Identity;
                // The value is "true" or "false" depending on whether the "client_id" claim
                // qualifies for bypassing scope validation.
                claimsIdentity.AddClaim(new("tm.bypscpval", WellKnownClientIds.BypassScopeValidationFor(clientId) ? "true" : "false"));
                // Every bearer-authenticated principal gets the licensedUser role here, with no
                // licensing-service check.
                claimsIdentity.AddClaim(new(ClaimTypes.Role, "licensedUser"));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Authentication provisioning failed after token validation");
                // Fail marks authentication as failed, so the exception does not propagate.
                context.Fail(ex);
            }
        }
    }
}
