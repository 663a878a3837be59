/*
 * Carries the caller's identity inside the token for anonymous requests, which have no Windows
 * login. Pack and PackToken put the username, encrypted with machine scope, in front of the token
 * with a colon between them. Unpack and UnpackToken take the token back out.
 * CustomProtocolIdentity decrypts the part before the colon.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using UiPath.BrowserInvocation.Shared.Impl.UserIdentity;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.Shared.Impl.AuthenticationScheme
{
    public class CustomProtocol : IAuthenticationScheme
    {
        public AuthenticationSchemes Scheme => AuthenticationSchemes.Anonymous;

        public IUserIdentity GetIdentity()
        {
            return new CustomProtocolIdentity();
        }

        public Cookie PackToken(string currentUser, string token)
        {
            var encryptedUsername = CryptographyUtility.Encrypt(currentUser, DataProtectionScope.LocalMachine);
            var cookieValue = encryptedUsername + ":" + token;

            var cookie = new Cookie("UiPathToken", cookieValue)
            {
                Expires = ConfigUtility.GetTokenExpiryDate()
            };

            //Add SameSite
            cookie.Path += ";SameSite=None;HttpOnly";
            return cookie;
        }

        public string UnpackToken(Cookie cookie)
        {
            // Base64 text never contains a colon, so field 1 is the token: "abc=:tok" gives "tok".
            // A null, empty or colon-free value gives an empty string.
            return !string.IsNullOrEmpty(cookie?.Value) && cookie.Value.Contains(":") ? cookie.Value.Split(':')[1] : string.Empty;
        }

        public string Unpack(string value)
        {
            return !string.IsNullOrEmpty(value) && value.Contains(":") ? value.Split(':')[1] : string.Empty;
        }

        public string Pack(string currentUser, string token)
        {
            var encryptedUsername = CryptographyUtility.Encrypt(currentUser, DataProtectionScope.LocalMachine);
            return encryptedUsername + ":" + token;
        }
    }
}
