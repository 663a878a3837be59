/*
 * Validates a JWT through the shared base handler, including its organization-level issuer
 * fallback, and then rejects any token whose principal carries a NameIdentifier claim. Only tokens
 * without a user identity get through.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.TestManagementHub.WebAPI.Authentication;

/// <summary>
///     To be used for S2S communication.
/// </summary>
public class S2SSecurityTokenHandler : UiPathJwtTokenHandler
{
    public override ClaimsPrincipal ValidateToken(
        string token,
        TokenValidationParameters validationParameters,
        out SecurityToken validatedToken
    )
    {
        var principal = base.ValidateToken(token, validationParameters, out validatedToken);
        var nameIdentifier = principal.FindFirstValue(ClaimTypes.NameIdentifier);

        // The check runs after base validation succeeds, so validatedToken is already set when the
        // exception is thrown.
        if (nameIdentifier != null)
            throw LogHelper.LogExceptionMessage(new ArgumentException("Token validation failed. NameIdentifier found."));

        return principal;
    }
}
