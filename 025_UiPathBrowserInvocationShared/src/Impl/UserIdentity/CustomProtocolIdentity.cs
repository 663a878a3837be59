/*
 * Recovers the username for the custom scheme from the token header. It takes the text before the
 * first colon and decrypts it with machine scope, reversing CustomProtocol.Pack. A missing header,
 * no colon, or a failed decryption each yield an empty string.
 */
using System.Security.Cryptography;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.Shared.Impl.UserIdentity
{
    public class CustomProtocolIdentity : IUserIdentity
    {
        public string Username(IHttpListenerContext context)
        {
            var username = GetUsernameFromHeader(context.Request.Headers["uipathToken"]);
            return username;
        }

        private string GetUsernameFromHeader(string value)
        {
            var userToken = !string.IsNullOrEmpty(value) && value.Contains(":") ? value.Split(':')[0] : string.Empty;
            Log.Trace<CustomProtocolIdentity>($"Constains encrypted username: {!string.IsNullOrEmpty(userToken)}");
            return CryptographyUtility.Decrypt(userToken, DataProtectionScope.LocalMachine);
        }
    }
}
