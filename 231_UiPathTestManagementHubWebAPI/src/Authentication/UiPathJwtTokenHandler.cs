using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.TestManagementHub.WebAPI.Authentication;

/// <summary>
///     Custom jwt token handler to adhere to UiPath specific JWT Token logic.
/// </summary>
public class UiPathJwtTokenHandler : JwtSecurityTokenHandler
{
    protected override string ValidateIssuer(
        string issuer,
        JwtSecurityToken jwtToken,
        TokenValidationParameters validationParameters
    )
    {
        try
        {
            return base.ValidateIssuer(issuer, jwtToken, validationParameters);
        }
        catch (SecurityTokenInvalidIssuerException)
        {
            // Second chance only after the standard check rejects the issuer; blank issuers are
            // never accepted here.
            if (!string.IsNullOrWhiteSpace(issuer) && IsValidIssuerOrgLevelAuthority(issuer, validationParameters))
            {
                LogHelper.LogInformation(@"IDX10236: Issuer Validated.Issuer: '{0}'", issuer);
                return issuer;
            }

            // Rethrows the original exception so the caller sees the standard issuer failure.
            throw;
        }
    }

    /// <summary>
    ///     This validates that we have organization level authority expected in the format https://{host}/{organizationId}/{identityPath}
    /// </summary>
    /// <param name="issuer">Issuer supplied in the token</param>
    /// <param name="validationParameters">validation parameters, which contain the expected authority (ValidIssuer/ValidIssuers).</param>
    /// <returns>bool indicating if the given issuer matches the organization level authority.</returns>
    private static bool IsValidIssuerOrgLevelAuthority(
        string issuer,
        TokenValidationParameters validationParameters
    )
    {
        if (string.IsNullOrWhiteSpace(validationParameters.ValidIssuer) && validationParameters.ValidIssuers == null)
        {
            return false;
        }

        // Checked even when ValidIssuer is null; the ordinal comparison then just fails.
        if (IsOrganizationLevelIssuerValid(issuer, validationParameters.ValidIssuer))
        {
            return true;
        }

        if (validationParameters.ValidIssuers != null)
        {
            foreach (var validConfiguredAuthority in validationParameters.ValidIssuers)
            {
                // Skips blank entries so they never match.
                if (string.IsNullOrEmpty(validConfiguredAuthority))
                    continue;

                if (IsOrganizationLevelIssuerValid(issuer, validConfiguredAuthority))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static bool IsOrganizationLevelIssuerValid(string issuer, string validIssuer)
    {
        var issuerParts = issuer.Split('/');
        if (issuerParts.Length < 5 || !Guid.TryParse(issuerParts[3], out _))
        {
            return false;
        }

        var extractedTenantAuthority = issuerParts[0] + "/" + issuerParts[1] + "/" + issuerParts[2] + "/" + issuerParts[4];
        // Ordinal comparison, so case and trailing slashes must match the configured issuer
        // exactly.
        return string.Equals(
            validIssuer,
            extractedTenantAuthority,
            StringComparison.Ordinal
        );
    }
}
