using System;
using System.Linq;
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Identity;

namespace UiPath.IdentityServer.Web.Services.UserMapping
{
    public static class DirectoryUtils
    {
        public static string GetDomainName(this ExternalLoginInfo loginInfo) => GetDomainName(loginInfo.GetUsername());

        /// <summary>
        /// Returns null when the principal has no such claim. Split on that null then throws
        /// NullReferenceException rather than the ArgumentException below.
        /// </summary>
        private static string GetUsername(this ExternalLoginInfo loginInfo) =>
            loginInfo.Principal.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name")?.Value;
        
        private static string GetDomainName(string userAndDomain) =>
            ParseName(userAndDomain, '\\');

        private static string ParseName(string input, char separator)
        {
            if (!TryParseName(input, separator, out var domainName, out _))
            {
                throw new ArgumentException("Input string was not in a correct format.", nameof(input));
            }

            return domainName;
        }

        private static bool TryParseName(string input, char separator, out string domain, out string name)
        {
            var components =
                input.Split(separator)
                    .Select(x => x.Trim())
                    .ToArray();
            if (components.Length != 2 || components.Any(x => x.IsNullOrEmpty()))
            {
                domain = null;
                name = null;

                return false;
            }

            // With '@' the domain follows the separator, as in "user1@corp". A backslash, and any
            // other separator, takes the domain from the first part.
            switch (separator)
            {
                case '@':
                    domain = components[1];
                    name = components[0];
                    break;
                case '\\':
                default:
                    domain = components[0];
                    name = components[1];
                    break;
            }

            return true;
        }
    }
}
