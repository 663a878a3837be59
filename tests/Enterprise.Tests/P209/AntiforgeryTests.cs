using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Net.Http.Headers;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Security.Antiforgery;
using UiPath.IdentityServer.Web.Security.Extensions;
using Xunit;

namespace Enterprise.Tests.P209
{
    [Route("account")]
    [UiPathValidateAntiForgeryToken]
    public class AntiforgeryTestController : Controller
    {
        [HttpGet("page")]
        public string Page() => "page";

        [HttpPost("save")]
        public string Save() => "saved";

        [HttpPost("login")]
        [ForceAntiForgeryValidation]
        public string Login() => "logged in";
    }

    /// <summary>
    /// The antiforgery filter and token middleware as the web program joins them: cookie sign-in,
    /// AddUiPathAntiForgery, the app settings bound from configuration, MVC in a test host.
    /// </summary>
    public class AntiforgeryTests : IAsyncLifetime
    {
        private const string AuthCookie = "idsrv.session";
        private IHost _host;
        private HttpClient _client;

        public async Task InitializeAsync()
        {
            _host = await StartAsync(new Dictionary<string, string>
            {
                ["AppSettings:FailedLoginRedirectUrl"] = "https://login.test/failed",
                ["AppSettings:OrchestratorUrl"] = "https://orchestrator.test/"
            });
            _client = _host.GetTestClient();
        }

        private static Task<IHost> StartAsync(Dictionary<string, string> settings) =>
            new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureAppConfiguration(config => config.AddInMemoryCollection(settings))
                .ConfigureServices((context, services) =>
                {
                    services.Configure<AppSettings>(context.Configuration.GetSection("AppSettings"));
                    services.AddAuthentication("Cookies").AddCookie("Cookies", o => o.Cookie.Name = AuthCookie);
                    services.AddUiPathAntiForgery("Cookies");
                    services.AddControllers().AddApplicationPart(typeof(AntiforgeryTestController).Assembly);
                })
                .Configure(app =>
                {
                    app.UseRouting();
                    app.UseAntiforgeryToken();
                    app.UseEndpoints(endpoints => endpoints.MapControllers());
                })).StartAsync();

        public async Task DisposeAsync()
        {
            _client.Dispose();
            await _host.StopAsync();
        }

        private static HttpRequestMessage Post(string path, params string[] cookies)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            if (cookies.Length > 0)
            {
                request.Headers.Add("Cookie", string.Join("; ", cookies));
            }

            return request;
        }

        private async Task<(string cookieToken, string requestToken)> GetTokensAsync()
        {
            var response = await _client.GetAsync("/account/page");
            var cookies = SetCookieHeaderValue.ParseList(response.Headers.GetValues("Set-Cookie").ToList());
            var requestToken = cookies.Single(c => c.Name == Antiforgery.CookieName);
            var cookieToken = cookies.Single(c => c.Name != Antiforgery.CookieName);
            Assert.False(requestToken.HttpOnly);
            return ($"{cookieToken.Name}={cookieToken.Value}", requestToken.Value.ToString());
        }

        [Fact]
        public async Task SignedInPostWithTheIssuedTokenRuns()
        {
            var (cookieToken, requestToken) = await GetTokensAsync();
            var request = Post("/account/save", cookieToken, AuthCookie + "=x");
            request.Headers.Add(Antiforgery.HeaderName, requestToken);

            var response = await _client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("saved", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SignedInPostWithoutTokenIsRedirectedToTheFailedLoginUrl()
        {
            var response = await _client.SendAsync(Post("/account/save", AuthCookie + "=x"));

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("https://login.test/failed", response.Headers.Location.ToString());
        }

        [Fact]
        public async Task WrongTokenIsRedirected()
        {
            var (cookieToken, _) = await GetTokensAsync();
            var request = Post("/account/save", cookieToken);
            request.Headers.Add(Antiforgery.HeaderName, "forged");

            var response = await _client.SendAsync(request);

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        }

        [Fact]
        public async Task AnonymousPostWithoutAntiforgeryCookieIsLetThrough()
        {
            var response = await _client.SendAsync(Post("/account/save"));

            Assert.Equal("saved", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ForcedActionValidatesAnonymousPosts()
        {
            var response = await _client.SendAsync(Post("/account/login"));

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        }

        [Fact]
        public async Task RedirectFallsBackToTheOrchestratorUrl()
        {
            using var host = await StartAsync(new Dictionary<string, string>
            {
                ["AppSettings:OrchestratorUrl"] = "https://orchestrator.test/",
                ["AppSettings:IdentityServerAddress"] = "https://identity.test/"
            });

            var response = await host.GetTestClient().SendAsync(Post("/account/login"));

            Assert.Equal("https://orchestrator.test/", response.Headers.Location.ToString());
        }

        [Fact]
        public async Task DevelopmentSocketPathGetsNoTokenCookie()
        {
            var response = await _client.GetAsync("/sockjs-node/info");

            Assert.False(response.Headers.Contains("Set-Cookie"));
        }
    }
}
