using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Impl.AuthenticationScheme;
using UiPath.BrowserInvocation.Shared.Impl.UserIdentity;
using UiPath.BrowserInvocation.Shared.Utilities;
using Xunit;

namespace Enterprise.Tests.P025
{
    public class ProtectedTokenTests
    {
        private const string CodeId = "94C036FC-65AE-41B7-9716-1A5812743364";

        [Fact]
        public void Secret_code_is_valid_only_fresh_and_for_its_own_id()
        {
            Assert.True(SecretCodeUtility.IsValidSecretCode(SecretCodeUtility.GetSecretCode()));

            var stale = CryptographyUtility.Encrypt(CodeId + "~" + DateTime.Now.AddMinutes(-2).ToString("O", CultureInfo.InvariantCulture), DataProtectionScope.LocalMachine);
            var otherId = CryptographyUtility.Encrypt(Guid.NewGuid() + "~" + DateTime.Now.ToString("O", CultureInfo.InvariantCulture), DataProtectionScope.LocalMachine);
            Assert.False(SecretCodeUtility.IsValidSecretCode(stale));
            Assert.False(SecretCodeUtility.IsValidSecretCode(otherId));
            Assert.False(SecretCodeUtility.IsValidSecretCode("not a code"));
            Assert.Equal(string.Empty, CryptographyUtility.Decrypt(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public void Custom_scheme_packs_the_protected_user_with_the_token_and_reads_both_back()
        {
            var scheme = new CustomProtocol();
            var header = scheme.Pack(@"DOMAIN\user", "token-1");
            Assert.DoesNotContain("user", header);

            var context = new HttpListenerContextWrapperless();
            context.Request.Headers["uipathToken"] = header;
            Assert.Equal(@"DOMAIN\user", new CustomProtocolIdentity().Username(context));
            Assert.Equal("token-1", scheme.Unpack(header));

            var cookie = scheme.PackToken(@"DOMAIN\user", "token-1");
            Assert.Equal("UiPathToken", cookie.Name);
            Assert.Equal("token-1", scheme.UnpackToken(cookie));
            Assert.True(cookie.Expires > DateTime.Now.AddDays(89));
        }

        /// <summary>A context with only the request headers and query that the identity reads.</summary>
        private class HttpListenerContextWrapperless : UiPath.BrowserInvocation.Shared.Interfaces.IHttpListenerContext, UiPath.BrowserInvocation.Shared.Interfaces.IHttpListenerRequest
        {
            public HttpListenerContextWrapperless() => Request = this;
            public UiPath.BrowserInvocation.Shared.Interfaces.IHttpListenerRequest Request { get; set; }
            public UiPath.BrowserInvocation.Shared.Interfaces.IHttpListenerResponse Response { get; set; }
            public System.Security.Principal.IPrincipal User { get; set; }
            public System.Collections.Specialized.NameValueCollection Headers { get; } = new System.Collections.Specialized.NameValueCollection();
            public System.Collections.Specialized.NameValueCollection QueryString { get; } = new System.Collections.Specialized.NameValueCollection();
            public Uri Url => null;
            public System.IO.Stream InputStream => null;
            public System.Text.Encoding ContentEncoding => null;
            public CookieCollection Cookies => null;
            public string UserAgent => null;
            public string HttpMethod => "GET";
        }
    }
}
