/*
 * Integrated Windows authentication scheme. The identity comes from the principal that
 * authenticated the request, so the token is stored and read back unchanged, with no username
 * prefix as in CustomProtocol.
 */
using System;
using System.Net;
using UiPath.BrowserInvocation.Shared.Impl.UserIdentity;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.Shared.Impl.AuthenticationScheme
{
    public class WindowsIntegratedProtocol : IAuthenticationScheme
    {
        public AuthenticationSchemes Scheme => AuthenticationSchemes.IntegratedWindowsAuthentication;

        public IUserIdentity GetIdentity()
        {
            return new WindowsIntergratedProtocolIdentity();
        }

        public string Pack(string currentUser, string token) => token;

        public Cookie PackToken(string currentUser, string token)
        {
            // Expiry is a fixed 90 days from local time, whereas CustomProtocol reads the
            // configured lifetime.
            var cookie = new Cookie("UiPathToken", token)
            {
                Expires = DateTime.Now.AddDays(90)
            };

            //Add SameSite
            cookie.Path += ";SameSite=None;HttpOnly";
            return cookie;
        }

        public string UnpackToken(Cookie cookie)
        {
            // A null cookie yields null, not an empty string.
            return cookie?.Value;
        }

        public string Unpack(string value) => value;
    }
}
