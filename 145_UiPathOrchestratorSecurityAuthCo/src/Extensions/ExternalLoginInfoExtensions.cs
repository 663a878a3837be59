using System;
using System.Security.Claims;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Identity;

namespace UiPath.Orchestrator.Security.Auth.Common.Extensions
{
    public static class ExternalLoginInfoExtensions
    {
        public static string GetClaimValue(this ExternalLoginInfo loginInfo, string claimName)
        {
            return loginInfo.Principal.FindFirstValue(claimName);
        }

        /// <summary>
        /// Order of preference: the standard email claim, then a plain "email" claim, then the UPN;
        /// null if none is present.
        /// </summary>
        public static string GetEmailAddress(this ExternalLoginInfo loginInfo)
        {
            var emailAddress = loginInfo.GetClaimValue(ClaimTypes.Email);
            var altEmail = loginInfo.GetClaimValue("email");
            var altUpn = loginInfo.GetClaimValue(ClaimTypes.Upn);
            return emailAddress ?? altEmail ?? altUpn;
        }

        /// <summary>
        /// The match ignores case, so a claim "Default" matches the tenancy name "default";
        /// tenancyName must not be null when the claim is present.
        /// </summary>
        public static (bool valid, string tenancyNameClaim) HasValidTenancyClaim(this ExternalLoginInfo loginInfo, string tenancyName)
        {
            var claim = loginInfo.Principal.FindFirstValue("http://www.aspnetboilerplate.com/identity/claims/tenantId");
            if (string.IsNullOrWhiteSpace(claim))
            {
                // If the claim doesn't exist we cannot state that the login info has an invalid claim
                return (true, string.Empty);
            }

            // use the claim to determine if it matches the request
            return (tenancyName.Equals(claim, StringComparison.InvariantCultureIgnoreCase), claim);
        }

        /// <summary>
        /// The name claim wins; the directory login is used only when the "win_temp_login" claim is
        /// set, and it may itself be null.
        /// </summary>
        public static string GetUsername(this ExternalLoginInfo loginInfo)
        {
            var displayName = loginInfo.Principal.FindFirst(ClaimTypes.Name)?.Value;
            if (!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            if (!string.IsNullOrEmpty(loginInfo.Principal.FindFirst("win_temp_login")?.Value))
            {
                return loginInfo.Principal.FindFirst("directory_login")?.Value;
            }

            return null;
        }

        public static string GetProviderKey(this ExternalLoginInfo loginInfo)
        {
            return loginInfo.ProviderKey;
        }

        public static void SetProviderKey(this ExternalLoginInfo loginInfo, string value)
        {
            loginInfo.ProviderKey = value;
        }

        public static string GetProviderName(this ExternalLoginInfo loginInfo)
        {
            return loginInfo.LoginProvider;
        }

        /// <summary>
        /// The issuer of the name identifier claim is preferred; the "iss" claim's issuer is used
        /// only if there is no name identifier claim.
        /// </summary>
        public static string GetIssuer(this ExternalLoginInfo loginInfo)
        {
            return loginInfo.Principal.FindFirst(ClaimTypes.NameIdentifier)?.Issuer ?? loginInfo.Principal.FindFirst("iss")?.Issuer;
        }
        
        public static void SetProviderName(this ExternalLoginInfo loginInfo, string value)
        {
            loginInfo.LoginProvider = value;
        }

        public static UserLoginInfo ToUserLoginInfo(this ExternalLoginInfo loginInfo)
        {
            // For system OpenID Connect the issuer stands in for the provider name, so the stored
            // login is keyed by issuer; it may be null if neither claim exists.
            return new UserLoginInfo(
                // KISS for System.OpenIdConnect. The right thing to do would be to add a different column in AbpUserLogins table
                // so we can make the distinction between multi-tenant vs single-tenant
                loginInfo.LoginProvider == "SystemOpenIdConnect"
                    ? loginInfo.GetIssuer()?.Trim('/')  // Trim trailing '/' or it won't be able to find the user in AbpUserLogin
                    : loginInfo.LoginProvider, 
                loginInfo.ProviderKey, 
                null);
        }
    }
}
