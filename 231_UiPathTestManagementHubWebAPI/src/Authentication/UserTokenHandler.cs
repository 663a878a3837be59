/*
 * Validates a JWT through the shared base handler, including its organization-level issuer
 * fallback, and then accepts it only if the principal carries a NameIdentifier claim.
 */
using System.Security.Claims;
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.TestManagementHub.WebAPI.Authentication;

/// <summary>
///     To be used for user tokens.
/// </summary>
public class UserTokenHandler : UiPathJwtTokenHandler
{
    public override ClaimsPrincipal ValidateToken(
        string token,
        TokenValidationParameters validationParameters,
        out SecurityToken validatedToken)
    {
        var principal = base.ValidateToken(token, validationParameters, out validatedToken);
        var nameIdentifier = principal.FindFirstValue(ClaimTypes.NameIdentifier);

        // A token that is otherwise valid but has no user identity fails here, which is the
        // opposite of the service-to-service handler's rule.
        if (nameIdentifier == null)
            throw LogHelper.LogExceptionMessage(new ArgumentException("Token validation failed. No NameIdentifier found."));

        return principal;
    }
}
