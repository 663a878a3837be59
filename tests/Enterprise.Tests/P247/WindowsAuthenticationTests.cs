using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Security.Windows.Authentication;
using Xunit;

namespace Enterprise.Tests.P247
{
    /// <summary>
    /// The Windows scheme in a test host. There is no server Windows sign-in here, so the server's
    /// "Windows" scheme is played by a handler that accepts a request carrying an X-Test-Sid header
    /// and answers 401 otherwise.
    /// </summary>
    public class WindowsAuthenticationTests : IAsyncLifetime
    {
        private IHost _host;
        private HttpClient _client;

        private sealed class ServerWindowsStandIn : AuthenticationHandler<AuthenticationSchemeOptions>
        {
            public ServerWindowsStandIn(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
                : base(options, logger, encoder) { }

            protected override Task<AuthenticateResult> HandleAuthenticateAsync()
            {
                if (!Request.Headers.TryGetValue("X-Test-Sid", out var sid))
                    return Task.FromResult(AuthenticateResult.NoResult());
                var identity = new ClaimsIdentity(new[]
                {
                    new Claim(ClaimTypes.Name, @"DOMAIN\bob", ClaimValueTypes.String, "AD AUTHORITY"),
                    new Claim(ClaimTypes.PrimarySid, sid.ToString(), ClaimValueTypes.String, "AD AUTHORITY"),
                }, Scheme.Name);
                return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name)));
            }
        }

        public async Task InitializeAsync()
        {
            _host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
                        .AddCookie()
                        .AddScheme<AuthenticationSchemeOptions, ServerWindowsStandIn>("Windows", null);
                    services.AddUiPathWindows();
                })
                .Configure(app =>
                {
                    app.UseAuthentication();
                    app.Run(async context =>
                    {
                        if (context.Request.Path == "/login")
                        {
                            await context.ChallengeAsync(WindowsDefaults.AuthenticationScheme, new AuthenticationProperties { RedirectUri = "/home" });
                            return;
                        }
                        var user = (await context.AuthenticateAsync(CookieAuthenticationDefaults.AuthenticationScheme)).Principal;
                        await context.Response.WriteAsync(user == null ? "anonymous"
                            : $"{user.FindFirst(ClaimTypes.NameIdentifier)?.Value}|{user.Identity.Name}|{user.Identity.AuthenticationType}");
                    });
                })).StartAsync();
            _client = _host.GetTestServer().CreateClient();
        }

        public async Task DisposeAsync() => await _host.StopAsync();

        private async Task<Uri> ChallengeAsync()
        {
            var response = await _client.GetAsync("/login");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            return response.Headers.Location;
        }

        [Fact]
        public async Task Challenge_RedirectsToTheCallbackWithProtectedState()
        {
            var location = await ChallengeAsync();

            Assert.Equal(WindowsDefaults.CallbackPath, location.AbsolutePath);
            Assert.StartsWith("?state=", location.Query);
        }

        [Fact]
        public async Task Callback_WithoutWindowsIdentity_AnswersTheServersWindowsChallenge()
        {
            var response = await _client.GetAsync(await ChallengeAsync());

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public async Task Callback_WithWindowsIdentity_SignsInWithItsClaimsAndSidAndReturns()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, await ChallengeAsync());
            request.Headers.Add("X-Test-Sid", "S-1-5-21-1");

            var response = await _client.SendAsync(request);

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/home", response.Headers.Location.OriginalString);
            var home = new HttpRequestMessage(HttpMethod.Get, "/home");
            home.Headers.Add("Cookie", response.Headers.GetValues("Set-Cookie").First().Split(';')[0]);
            Assert.Equal(@"S-1-5-21-1|DOMAIN\bob|AD AUTHORITY", await (await _client.SendAsync(home)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Callback_WithForgedState_FailsTheLogin()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, WindowsDefaults.CallbackPath + "?state=forged");
            request.Headers.Add("X-Test-Sid", "S-1-5-21-1");

            var ex = await Assert.ThrowsAnyAsync<Exception>(() => _client.SendAsync(request));

            Assert.Contains("authentication state was missing or invalid", ex.ToString());
        }
    }
}
