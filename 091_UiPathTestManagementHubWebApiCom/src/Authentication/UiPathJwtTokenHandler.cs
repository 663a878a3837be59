using System;
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;

namespace UiPath.TestManagementHub.WebApiCommon.Authentication;

/// <summary>
/// Extends standard JWT issuer validation to also accept organization-level issuers whose path
/// carries an extra GUID segment.
/// </summary>
public class UiPathJwtTokenHandler : JwtSecurityTokenHandler
{
    protected override string ValidateIssuer(string issuer, JwtSecurityToken jwtToken, TokenValidationParameters validationParameters)
    {
        try
        {
            return base.ValidateIssuer(issuer, jwtToken, validationParameters);
        }
        catch (SecurityTokenInvalidIssuerException)
        {
            // The fallback runs only after the standard check has rejected the issuer. If the
            // fallback also fails, the original exception is rethrown unchanged.
            if (!string.IsNullOrWhiteSpace(issuer) && IsValidIssuerOrgLevelAuthority(issuer, validationParameters))
            {
                LogHelper.LogInformation(
                    "IDX10236: Issuer Validated.Issuer: '{0}'", issuer);
                return issuer;
            }

            throw;
        }
    }

    private static bool IsValidIssuerOrgLevelAuthority(string issuer, TokenValidationParameters validationParameters)
    {
        // If the operator has not configured any issuer configurations, we're done
        if (string.IsNullOrWhiteSpace(validationParameters.ValidIssuer) &&
            validationParameters.ValidIssuers == null)
        {
            return false;
        }

        if (IsOrganizationLevelIssuerValid(issuer, validationParameters.ValidIssuer))
        {
            return true;
        }

        if (validationParameters.ValidIssuers != null)
        {
            foreach (var validIssuer in validationParameters.ValidIssuers)
            {
                // Empty entries are skipped, so a blank list item can never match.
                if (string.IsNullOrEmpty(validIssuer))
                    continue;

                if (IsOrganizationLevelIssuerValid(issuer, validIssuer))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static bool IsOrganizationLevelIssuerValid(string issuer, string validIssuer)
    {
        // Note that this has to be true after UF validation
        var issuerSplit = issuer.Split('/');
        // https://{yourOrchestratorUrl}/{identityService}'/'{organizationUnitId}'/'{tenantId}`/identity_`
        // e.g https://mockservice:14400/accountlogicalname/2d6fb2fe-3b23-4819-9755-8e88956d3f84/34c3b0d9-1480-4457-88e0-248015356e45/identity_
        if (issuerSplit.Length < 5 || !Guid.TryParse(issuerSplit[3], out _))
        {
            return false;
        }

        // Only take into account the first 4 parts of the URL (excluding https://)
        // e.g https://mockservice:14400/accountuname - this should pass
        // https://mockservice:14400/accountuname/orgUname/tenantUname (since we're in a default environment, org and tenant are the same) - this should pass
        // https://mockservice:14400/orgUname - this should not pass
        var trimmedIssuer = $"{issuerSplit[0]}/{issuerSplit[1]}/{issuerSplit[2]}/{issuerSplit[4]}";
        return string.Equals(validIssuer, trimmedIssuer, StringComparison.Ordinal);
    }
}
