/*
 * Validates a JWT through the base handler, including its organization-level issuer fallback. It
 * then requires a name-identifier claim, so a token with no user identity is rejected even when
 * its issuer checks pass.
 */
using System;
using System.Security.Claims;
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.TestManagementHub.WebApiCommon.Authentication;

public class UserTokenHandler : UiPathJwtTokenHandler
{
    public override System.Security.Claims.ClaimsPrincipal ValidateToken(string token, TokenValidationParameters validationParameters, out SecurityToken validatedToken)
    {
        var claimsPrincipal = base.ValidateToken(token, validationParameters, out validatedToken);

        var userName = claimsPrincipal.FindFirstValue(
            "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
        // This is the reverse of the check in the S2S handler. Together the two handlers split
        // tokens by whether this one claim is present.
        if (userName == null)
        {
            throw LogHelper.LogExceptionMessage(
                new ArgumentException("Token validation failed. No NameIdentifier found."));
        }

        return claimsPrincipal;
    }
}
