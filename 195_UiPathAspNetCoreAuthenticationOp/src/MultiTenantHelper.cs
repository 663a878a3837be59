/*
 * Sorts sign-ins by login source and checks token issuers for multi-tenant OpenID Connect. The
 * single-URL host test is the base: the AuthenticationProperties and issuer-list overloads of
 * IsAAD both end in it. The external-login checks compare only the provider name.
 * ValidateIssuerWithPlaceholder either returns the issuer unchanged or throws.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace UiPath.AspNetCore.Authentication.OpenIdConnect.MultiTenant;

public static class MultiTenantHelper
{
    public static bool IsAAD(string authorityUrl)
    {
        if (string.IsNullOrWhiteSpace(authorityUrl))
        {
            return false;
        }

        // The Uri constructor throws for relative or malformed input, so unlike IsAADB2C this
        // overload does not turn a bad URL into false.
        var uri = new Uri(authorityUrl);
        var host = uri.Host;
        if (!string.IsNullOrWhiteSpace(host))
        {
            if (host.Equals("login.microsoftonline.com", StringComparison.OrdinalIgnoreCase) ||
                host.Equals("login.microsoftonline.us", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsAADB2C(string authorityUrl, string AADB2CHostName)
    {
        if (string.IsNullOrWhiteSpace(authorityUrl) || string.IsNullOrWhiteSpace(AADB2CHostName))
        {
            return false;
        }

        Uri uri;
        try
        {
            // Parse failures are caught here and reported as false.
            uri = new Uri(authorityUrl);
        }
        catch (Exception)
        {
            return false;
        }
        var host = uri.Host;
        if (!string.IsNullOrWhiteSpace(host))
        {
            if (host.Equals(AADB2CHostName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsAAD(AuthenticationProperties properties)
    {
        return properties is not null &&
            properties.Items is not null &&
            properties.Items.TryGetValue("OpenId_Authority", out var authority) &&
            IsAAD(authority);
    }

    public static bool IsAAD(IEnumerable<string> issuers)
    {
        // Returns true if any issuer is on one of the known hosts, and false for an empty
        // sequence.
        return issuers.Any(i => IsAAD(i));
    }

    public static bool IsADLogin(ExternalLoginInfo info)
    {
        // Ordinal, case-sensitive match on the provider name.
        return info.LoginProvider == "Windows.Scheme" || info.LoginProvider == "Negotiate";
    }

    public static bool IsSAML2Login(ExternalLoginInfo info)
    {
        return info.LoginProvider == "Saml2";
    }

    public static string ValidateIssuerWithPlaceholder(string issuer, SecurityToken token, TokenValidationParameters parameters)
    {
        if (token is JwtSecurityToken tokenWithClaims &&
            tokenWithClaims.Payload.TryGetValue("tid", out var tokenTenantIdClaim)
            && tokenTenantIdClaim is string tokenTenantId)
        {
            var validIssuers = (parameters.ValidIssuers ?? Enumerable.Empty<string>()).Append(parameters.ValidIssuer)
                .Where(i => !string.IsNullOrEmpty(i))
                .Any(i => i.Replace("{tenantid}", tokenTenantId) == issuer);
            if (validIssuers)
            {
                return issuer;
            }
        }

        // Reached when the token is not a JwtSecurityToken, has no string tid claim, or matches no
        // configured issuer. The message reports an unset list as null and an empty one as empty.
        var validIssuer = parameters.ValidIssuer ?? "null";
        var valid = parameters.ValidIssuers is null
            ? "null"
            : !parameters.ValidIssuers.Any()
                ? "empty"
                : string.Join(", ", parameters.ValidIssuers);
        throw new SecurityTokenInvalidIssuerException($"IDX10205: Issuer validation failed. Issuer: '{issuer}'. " +
            $"Did not match: validationParameters.ValidIssuer: '{validIssuer}' or validationParameters.ValidIssuers: '{valid}'.")
        {
            InvalidIssuer = issuer
        };
    }
}
