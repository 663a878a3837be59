/*
 * Decides whether an incoming listener request may go ahead. A request passes if it carries a
 * consent token for the current Windows user that has an unexpired entry for the request origin,
 * or if the token registry approves its query-string consent code for that origin. The token
 * header is unpacked by the authentication scheme, decrypted with current-user data protection and
 * deserialized from JSON. On success, the consent data is re-serialized, re-encrypted, packed and
 * returned in the same header. On failure, the status code is set to 401 or 403 and CORS headers
 * are added.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;
using Newtonsoft.Json;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Impl
{
    public class RobotApiRequestAuthorizer : IRobotApiRequestAuthorizer
    {
        private readonly ITokenRegistry _tokenRegistry;
        private readonly IAuthenticationScheme _authenticationScheme;

        public RobotApiRequestAuthorizer(ITokenRegistry tokenRegistry, IAuthenticationScheme authenticationScheme)
        {
            this._tokenRegistry = tokenRegistry;
            this._authenticationScheme = authenticationScheme;
        }


        public bool AuthorizeRequest(IHttpListenerContext context)
        {
            var consentCode = context.Request.QueryString["consentCode"];
            var requestDomain = UriHelper.GetOrigin(context.Request.Headers);
            var token = context.Request.Headers["uipathToken"];
            var origintoken = this._authenticationScheme.Unpack(token);
            var userConsentToken =this.DecryptUserConsentToken(origintoken);
            // Both parts must hold: the token's username matches the current identity ignoring
            // case, and some entry for exactly this origin (ordinal match) has an Expiry later
            // than now. A null token or null token list makes this false.
            bool alreadyConsented = string.Equals(userConsentToken?.Username, WindowsIdentity.GetCurrent().Name,StringComparison.InvariantCultureIgnoreCase) &&
                                    (userConsentToken?.Tokens?.Any(t => string.Equals(t.Domain, requestDomain) && DateTime.Now < t.Expiry) ?? false);

            // This runs even when the request is already consented. With TokenRegistry, a match
            // clears the stored code, so a valid code is used up on this call either way.
            var isApproved = _tokenRegistry.IsApproved(consentCode, requestDomain);
            if (alreadyConsented)
            {
                // Sends back the same consent data, freshly encrypted, so the caller keeps a
                // current token.
                context.Response.AddHeader("uipathToken", GetToken(userConsentToken));
                Log.Trace<RobotApiRequestAuthorizer>("Already consented with token value");
            }
            else if (isApproved)
            {
                // The new token stores the username in lower case; the case-insensitive check
                // above still matches it on later requests.
                if (userConsentToken == null)
                    userConsentToken = new UserConsentToken(WindowsIdentity.GetCurrent().Name.ToLower());
                // Drops any earlier entries for this origin so only the newly added one remains
                // for it.
                userConsentToken.Tokens.RemoveAll(t=>string.Equals(t.Domain,requestDomain));
                userConsentToken.AddToken(new ConsentToken(requestDomain,String.Empty));
                context.Response.AddHeader("uipathToken", GetToken(userConsentToken));
                Log.Trace<RobotApiRequestAuthorizer>($"Consented with code {consentCode}");
            }
            else
            {
                // Returns 403 when the code was explicitly rejected for this origin and 401
                // otherwise; CORS headers are set only on this failure path.
                context.Response.StatusCode = this._tokenRegistry.IsRejected(consentCode, requestDomain) ? 403 : 401;
                SetHeaders(context);
                Log.Trace<RobotApiRequestAuthorizer>($"Rejected : Token value present : {!string.IsNullOrEmpty(token)} code:{consentCode} ");
            }
            // Either a valid existing token or a newly approved code authorizes the request.
            return isApproved || alreadyConsented;
        }


        /// <summary>
        /// Allow-Origin echoes the request origin instead of a wildcard, because browsers reject a
        /// wildcard when Allow-Credentials is true. Expose-Headers lets page script read the
        /// returned uipathToken.
        /// </summary>
        private void SetHeaders(IHttpListenerContext context)
        {
            var requestDomain = UriHelper.GetOrigin(context.Request.Headers);
            context.Response.AddHeader("Access-Control-Allow-Origin", requestDomain);
            context.Response.AddHeader("Access-Control-Allow-Credentials",Boolean.TrueString.ToLower());
            context.Response.AddHeader("Access-Control-Expose-Headers", "uipathToken");
            context.Response.AddHeader("Access-Control-Allow-Headers", "uipathToken");
            context.Response.AddHeader("Content-Type","application/json");
        }

        /// <summary>
        /// Returns null when decryption yields an empty result. The trace lines record only whether
        /// a token was present and decoded, never its content.
        /// </summary>
        private UserConsentToken DecryptUserConsentToken(string encryptedToken)
        {
           var decryptedToken = CryptographyUtility.Decrypt(encryptedToken, DataProtectionScope.CurrentUser);
            UserConsentToken userConsentToken = string.IsNullOrEmpty(decryptedToken) ? null : JsonConvert.DeserializeObject<UserConsentToken>(decryptedToken);
            Log.Trace<RobotApiRequestAuthorizer>($"{nameof(DecryptUserConsentToken)} - Encrypted token present-{!string.IsNullOrEmpty(encryptedToken)}");
            Log.Trace<RobotApiRequestAuthorizer>($"{nameof(DecryptUserConsentToken)} - Successfully decrypted -{userConsentToken!=null}");
            return userConsentToken;
        }

        /// <summary>
        /// Serializes the consent token to JSON, encrypts it for the current user and packs it
        /// together with the username into the header value.
        /// </summary>
        private string GetToken(UserConsentToken consentToken) => _authenticationScheme.Pack(consentToken.Username, CryptographyUtility.Encrypt(JsonConvert.SerializeObject(consentToken), DataProtectionScope.CurrentUser));
    }
}
