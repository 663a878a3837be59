/*
 * Validates a JWT through the base handler, including its organization-level issuer fallback. It
 * then rejects any token that carries a name-identifier claim, so only tokens without that user
 * claim pass.
 */
using System;
using System.Security.Claims;
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.TestManagementHub.WebApiCommon.Authentication;

public class S2SSecurityTokenHandler : UiPathJwtTokenHandler
{
    public override System.Security.Claims.ClaimsPrincipal ValidateToken(string token, TokenValidationParameters validationParameters, out SecurityToken validatedToken)
    {
        var claimsPrincipal = base.ValidateToken(token, validationParameters, out validatedToken);

        var userName = claimsPrincipal.FindFirstValue(
            "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
        if (userName != null)
        {
            // The exception is passed through the identity-model logger before it is thrown.
            throw LogHelper.LogExceptionMessage(
                new ArgumentException("Token validation failed. NameIdentifier found."));
        }

        return claimsPrincipal;
    }
}
