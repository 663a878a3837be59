using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P036;
using Microsoft.AspNetCore.Http;
using UiPath.Oidc;
using UiPath.Oidc.ClientCredentials;
using Xunit;

namespace Enterprise.Tests.P241
{
    public class OidcTests
    {
        private sealed class RecordingHandler : HttpMessageHandler
        {
            public HttpRequestMessage Last { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Last = request;
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }

        [Fact]
        public async Task The_organisation_header_is_added_once_an_id_is_chosen()
        {
            var inner = new RecordingHandler();
            IOrganisationIdHeaderHandler handler = new OrganisationIdHeaderHandler(new OidcSettings { HttpMessageHandler = inner });
            using var client = new HttpClient(handler.GetHandler());

            await client.GetAsync("http://identity.example/connect/userinfo");
            Assert.False(inner.Last.Headers.Contains("X-UiPath-Internal-AccountId"));

            handler.SetOrganisationId("org-1");
            await client.GetAsync("http://identity.example/connect/userinfo");
            Assert.Equal("org-1", inner.Last.Headers.GetValues("X-UiPath-Internal-AccountId").Single());

            handler.SetOrganisationId("");
            await client.GetAsync("http://identity.example/connect/userinfo");
            Assert.False(inner.Last.Headers.Contains("X-UiPath-Internal-AccountId"));
        }

        [Fact]
        public void An_access_token_is_expired_once_its_threshold_is_reached()
        {
            Assert.True(new AccessToken("t", DateTime.UtcNow.AddMinutes(1)).IsNotExpired);
            Assert.False(new AccessToken("t", DateTime.UtcNow.AddSeconds(-1)).IsNotExpired);
        }

        /// <summary>
        /// The authority (discovery, authorize, token) on loopback; its token endpoint refuses the
        /// second refresh. The browser is a script named as the system's opener, which follows the
        /// authorize redirect back to the service.
        /// </summary>
        [Fact]
        public async Task A_user_signs_in_through_the_browser_and_the_session_refreshes_then_expires()
        {
            string url = null, nonce = null;
            var refreshes = 0;
            await using var authority = await LoopbackHttpServer.StartAsync(async context =>
            {
                var path = context.Request.Path.Value;
                var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : FormCollection.Empty;
                string body = null;
                if (path == "/connect/authorize")
                {
                    var query = context.Request.Query;
                    nonce = query["nonce"];
                    context.Response.Redirect($"{query["redirect_uri"]}?code=c1&state={Uri.EscapeDataString(query["state"])}");
                }
                else if (path == "/connect/token" && form["grant_type"] == "authorization_code" && form["code"] == "c1")
                    body = $"{{\"access_token\":\"a1\",\"refresh_token\":\"r1\",\"expires_in\":3600,\"token_type\":\"Bearer\",\"id_token\":\"{IdToken(url, nonce)}\"}}";
                else if (path == "/connect/token" && form["grant_type"] == "refresh_token" && ++refreshes == 1)
                    body = "{\"access_token\":\"a2\",\"expires_in\":3600,\"token_type\":\"Bearer\"}";
                else if (path == "/connect/token")
                    (context.Response.StatusCode, body) = (400, "{\"error\":\"invalid_grant\"}");
                else if (path == "/.well-known/openid-configuration")
                    body = $"{{\"issuer\":\"{url}\",\"authorization_endpoint\":\"{url}/connect/authorize\",\"token_endpoint\":\"{url}/connect/token\",\"jwks_uri\":\"{url}/jwks\"}}";
                else
                    body = "{\"keys\":[]}";
                if (body != null)
                {
                    context.Response.ContentType = "application/json";
                    await context.Response.WriteAsync(body);
                }
            });
            url = authority.Url;
            var browser = Directory.CreateTempSubdirectory("p241").FullName;
            File.WriteAllText(Path.Combine(browser, "xdg-open"), "#!/bin/sh\ncurl -s -L \"$1\" > /dev/null\n");
            File.SetUnixFileMode(Path.Combine(browser, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
            try
            {
                using var service = new OidcService(new OidcSettings { LoadProfileDisabled = true }, new Authority(url, "studio"));
                var signedIn = false;

                var user = await service.SignIn(null, () => signedIn = true);

                Assert.True(signedIn);
                Assert.Equal(("u1", "ana@example.com"), (user.Id, user.EmailAddress));
                Assert.Equal("a1", await service.GetAccessToken(false));
                Assert.Equal("a2", await service.GetAccessToken(true));
                // The authority refuses the next refresh: the session has expired, its user kept.
                await Assert.ThrowsAsync<InvalidOperationException>(() => service.GetAccessToken(true));
                var expired = await service.GetSessionInfo(false);
                Assert.Equal((SessionState.Expired, "u1"), (expired.State, expired.User.Id));

                await service.SignOut(false);
                Assert.Equal(SessionState.LoggedOut, (await service.GetSessionInfo(true)).State);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(browser, true);
            }
        }

        private static string IdToken(string issuer, string nonce)
        {
            static string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return Part("{\"alg\":\"none\"}") + "." + Part($"{{\"iss\":\"{issuer}\",\"aud\":\"studio\",\"sub\":\"u1\",\"email\":\"ana@example.com\",\"nonce\":\"{nonce}\",\"iat\":{now},\"exp\":{now + 3600}}}") + ".";
        }
    }
}
