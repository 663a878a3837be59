using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using UiPath.Orchestrator.Security.Auth;
using UiPath.Orchestrator.Security.Auth.Common.Configuration;
using Xunit;

namespace Enterprise.Tests.P207
{
    /// <summary>
    /// The system OpenID Connect scheme in a test host: challenge, callback and sign-out, against an
    /// identity server whose discovery document is handed in and whose tokens the test signs.
    /// </summary>
    public class SystemOpenIdConnectTests
    {
        private const string Scheme = "SystemOpenIdConnect";
        // Nothing listens there: the registration's connection test fails at once and is only logged.
        private const string Authority = "https://localhost:1/identity";
        private static readonly RsaSecurityKey SigningKey = new RsaSecurityKey(RSA.Create(2048)) { KeyId = "k1" };

        private static OpenIdConnectConfiguration Discovery(string endSession = Authority + "/connect/endsession?ui=1")
        {
            var configuration = new OpenIdConnectConfiguration
            {
                Issuer = Authority,
                AuthorizationEndpoint = Authority + "/connect/authorize",
                TokenEndpoint = Authority + "/connect/token",
                EndSessionEndpoint = endSession
            };
            configuration.SigningKeys.Add(SigningKey);
            return configuration;
        }

        private static SystemOpenIdConnectSettings Settings(string redirectUri = "/auth/callback", string postLogout = null) =>
            new SystemOpenIdConnectSettings
            {
                Authority = Authority, ClientId = "orchestrator", ClientSecret = "secret", RedirectUri = redirectUri,
                ResponseType = "code id_token", ResponseMode = "form_post", PostLogoutRedirectUri = postLogout
            };

        private static async Task<IHost> StartAsync(SystemOpenIdConnectSettings settings, OpenIdConnectConfiguration discovery = null)
        {
            return await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddSingleton<IDataProtectionProvider>(new EphemeralDataProtectionProvider());
                    services.AddAuthentication(o => o.DefaultScheme = "Cookies").AddCookie("Cookies");
                    services.UseSystemOpenIdConnectAuthentication(settings, authCookieUsePathBase: true);
                    services.Configure<OpenIdConnectOptions>(Scheme, o => o.Configuration = discovery ?? Discovery());
                })
                .Configure(app =>
                {
                    app.UsePathBase("/orch");
                    app.UseAuthentication();
                    app.Run(async context =>
                    {
                        if (context.Request.Path == "/login")
                        {
                            var query = context.Request.Query;
                            var properties = new AuthenticationProperties(new Dictionary<string, string>
                            {
                                ["Acr_tenant"] = query["tenant"], ["Acr_host"] = query["host"]
                            }) { RedirectUri = query["redirect"] };
                            await context.ChallengeAsync(Scheme, properties);
                        }
                        else if (context.Request.Path == "/logout")
                        {
                            await context.SignOutAsync(Scheme);
                        }
                    });
                })).StartAsync();
        }

        private static async Task<(Uri location, string cookies)> ChallengeAsync(HttpClient client, string query)
        {
            var response = await client.GetAsync("/orch/login?" + query);
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            var cookies = string.Join("; ", response.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0]));
            return (response.Headers.Location, cookies);
        }

        private static Task<HttpResponseMessage> CallbackAsync(HttpClient client, Dictionary<string, string> form, string cookies)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/orch/auth/callback") { Content = new FormUrlEncodedContent(form) };
            if (cookies != null)
            {
                request.Headers.Add("Cookie", cookies);
            }

            return client.SendAsync(request);
        }

        private static string IdToken(string nonce) => new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = Authority, Audience = "orchestrator", Expires = DateTime.UtcNow.AddMinutes(5),
            Subject = new ClaimsIdentity(new[] { new Claim("sub", "user-1"), new Claim("nonce", nonce) }),
            SigningCredentials = new SigningCredentials(SigningKey, SecurityAlgorithms.RsaSha256)
        });

        [Fact]
        public async Task A_challenge_sends_the_user_to_the_identity_server_with_the_tenant_and_host_acr_values()
        {
            using var host = await StartAsync(Settings());
            var client = host.GetTestClient();

            var response = await client.GetAsync("/orch/login?tenant=acme&host=true&redirect=/jobs");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.StartsWith(Authority + "/connect/authorize?", response.Headers.Location.AbsoluteUri);
            var query = QueryHelpers.ParseQuery(response.Headers.Location.Query);
            Assert.Equal("tenant:acme hostlogin:True", query["acr_values"]);
            Assert.Contains("email", query["scope"].ToString().Split(' '));
            Assert.Equal(("orchestrator", "code id_token", "form_post", "http://localhost/orch/auth/callback"),
                (query["client_id"].ToString(), query["response_type"].ToString(), query["response_mode"].ToString(), query["redirect_uri"].ToString()));
            var setCookies = response.Headers.GetValues("Set-Cookie").ToList();
            Assert.Contains(setCookies, c => c.StartsWith(".AspNetCore.OpenIdConnect.Nonce.") && c.Contains("path=/;"));
            Assert.Contains(setCookies, c => c.StartsWith(".AspNetCore.Correlation.") && c.Contains("path=/;"));

            // A blank tenant and a host flag that is no boolean add nothing.
            var plain = await client.GetAsync("/orch/login?tenant=%20&host=yes");
            Assert.False(QueryHelpers.ParseQuery(plain.Headers.Location.Query).ContainsKey("acr_values"));
        }

        [Fact]
        public void The_callback_path_comes_from_the_redirect_uri_whether_absolute_or_relative_else_the_default()
        {
            static PathString CallbackPath(string redirectUri)
            {
                var services = new ServiceCollection().AddLogging().AddSingleton<IDataProtectionProvider>(new EphemeralDataProtectionProvider());
                services.UseSystemOpenIdConnectAuthentication(Settings(redirectUri), false);
                using var provider = services.BuildServiceProvider();
                return provider.GetRequiredService<IOptionsMonitor<OpenIdConnectOptions>>().Get(Scheme).CallbackPath;
            }

            Assert.Equal("/orch/signin-oidc", CallbackPath("https://orchestrator.example.com/orch/signin-oidc"));
            Assert.Equal("/auth/callback", CallbackPath("/auth/callback"));
            Assert.Equal("/signinsystemopenidconnect", CallbackPath(null));
        }

        [Fact]
        public async Task A_valid_callback_signs_in_without_redeeming_the_code_and_keeps_the_id_token_in_an_encrypted_cookie()
        {
            using var host = await StartAsync(Settings());
            var client = host.GetTestClient();
            var (location, cookies) = await ChallengeAsync(client, "redirect=/orch/jobs");
            var query = QueryHelpers.ParseQuery(location.Query);
            var idToken = IdToken(query["nonce"]);

            // The token endpoint can't be reached: the code is dropped once the id token is validated.
            var response = await CallbackAsync(client, new Dictionary<string, string>
            {
                ["id_token"] = idToken, ["code"] = "code-1", ["state"] = query["state"]
            }, cookies);

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/orch/jobs", response.Headers.Location.OriginalString);
            var sso = response.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith(".uipath.sso="));
            Assert.Contains("path=/orch", sso);
            Assert.Contains("httponly", sso);
            var options = host.Services.GetRequiredService<IOptionsMonitor<OpenIdConnectOptions>>().Get(Scheme);
            Assert.Equal(idToken, options.StringDataFormat.Unprotect(sso.Split(';')[0].Substring(".uipath.sso=".Length)));
        }

        [Fact]
        public async Task A_callback_that_fails_its_correlation_goes_back_to_the_return_url_when_it_stays_on_this_site()
        {
            using var host = await StartAsync(Settings());
            var client = host.GetTestClient();

            async Task<string> RedirectAfterLostCorrelation(string redirect)
            {
                var (location, _) = await ChallengeAsync(client, "redirect=" + Uri.EscapeDataString(redirect));
                var state = QueryHelpers.ParseQuery(location.Query)["state"];
                var response = await CallbackAsync(client, new Dictionary<string, string> { ["id_token"] = "x", ["state"] = state }, null);
                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                return response.Headers.Location.OriginalString;
            }

            Assert.Equal("/odata/Jobs", await RedirectAfterLostCorrelation("/account/login?ReturnUrl=%2Fodata%2FJobs"));
            Assert.Equal("http://LOCALHOST/jobs", await RedirectAfterLostCorrelation("/login?ReturnUrl=" + Uri.EscapeDataString("http://LOCALHOST/jobs")));
            Assert.Equal("/", await RedirectAfterLostCorrelation("/login?ReturnUrl=" + Uri.EscapeDataString("//evil.example/x")));
            Assert.Equal("/", await RedirectAfterLostCorrelation("/login?ReturnUrl=" + Uri.EscapeDataString("/\\evil.example")));
            Assert.Equal("/", await RedirectAfterLostCorrelation("/login?ReturnUrl=" + Uri.EscapeDataString("https://evil.example/jobs")));
            Assert.Equal("/", await RedirectAfterLostCorrelation("/account/login"));

            // Other failures (here a callback without state) are not turned into a redirect.
            await Assert.ThrowsAnyAsync<Exception>(() =>
                CallbackAsync(client, new Dictionary<string, string> { ["id_token"] = "x" }, null));
        }

        [Fact]
        public async Task Sign_out_hands_back_the_end_session_url_in_a_header_with_the_stored_id_token()
        {
            using var host = await StartAsync(Settings());
            var client = host.GetTestClient();
            var options = host.Services.GetRequiredService<IOptionsMonitor<OpenIdConnectOptions>>().Get(Scheme);

            var request = new HttpRequestMessage(HttpMethod.Get, "/orch/logout");
            request.Headers.Add("Cookie", ".uipath.sso=" + options.StringDataFormat.Protect("id-token-1"));
            var response = await client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var logoutUrl = new Uri(response.Headers.GetValues("X-UiPath-LogoutUrl").Single());
            Assert.Equal(Authority + "/connect/endsession", logoutUrl.GetLeftPart(UriPartial.Path));
            var query = QueryHelpers.ParseQuery(logoutUrl.Query);
            Assert.Equal(("1", "id-token-1", "http://localhost/orch"),
                (query["ui"].ToString(), query["id_token_hint"].ToString(), query["post_logout_redirect_uri"].ToString()));

            // Without the cookie the end session endpoint goes back as it is.
            response = await client.GetAsync("/orch/logout");
            Assert.Equal(Authority + "/connect/endsession?ui=1", response.Headers.GetValues("X-UiPath-LogoutUrl").Single());
        }

        [Fact]
        public async Task Sign_out_uses_the_configured_post_logout_uri_and_falls_back_to_the_authority_end_session_path()
        {
            using var host = await StartAsync(Settings(postLogout: "https://orchestrator.example.com/"), Discovery(endSession: null));
            var client = host.GetTestClient();
            var options = host.Services.GetRequiredService<IOptionsMonitor<OpenIdConnectOptions>>().Get(Scheme);

            var request = new HttpRequestMessage(HttpMethod.Get, "/orch/logout");
            request.Headers.Add("Cookie", ".uipath.sso=" + options.StringDataFormat.Protect("id-token-1"));
            var response = await client.SendAsync(request);
            var query = QueryHelpers.ParseQuery(new Uri(response.Headers.GetValues("X-UiPath-LogoutUrl").Single()).Query);
            Assert.Equal("https://orchestrator.example.com/", query["post_logout_redirect_uri"]);

            response = await client.GetAsync("/orch/logout");
            Assert.Equal(Authority + "/connect/endsession", response.Headers.GetValues("X-UiPath-LogoutUrl").Single());
        }
    }
}
