using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Web;
using UiPath.IdentityServer.Web.Application;
using UiPath.IdentityServer.Web.Application.Services;
using Xunit;

namespace Enterprise.Tests.P050
{
    /// <summary>
    /// The program as its start command joins it (Program, Startup, Kestrel on a free port), with
    /// a signing certificate and a settings key made here and a SQL Server address where none
    /// listens: what needs no database answers, the rest answers the server's own error.
    /// </summary>
    [Collection("P050 program")]
    public class IdentityServerWebProgramTests : IAsyncLifetime
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p050-" + Guid.NewGuid().ToString("N"));
        private IWebHost _host;
        private HttpClient _client;
        private X509Certificate2 _certificate;

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(_folder);
            (var builder, _certificate) = HostBuilder(_folder, "http://127.0.0.1", "http://127.0.0.1:0");
            _host = builder.Build();

            await _host.StartAsync();
            var address = _host.ServerFeatures.Get<IServerAddressesFeature>().Addresses.First();
            _client = new HttpClient { BaseAddress = new Uri(address) };
        }

        /// <summary>
        /// The program's host as its start command builds it, with a signing certificate (written
        /// into the folder) and a settings key made here, the server's address and a SQL Server
        /// address where none listens. The settings are added after the program's own sources (its
        /// settings files come after the arguments), not through the process's environment, which
        /// other tests' hosts read at the same time.
        /// </summary>
        internal static (IWebHostBuilder Builder, X509Certificate2 Certificate) HostBuilder(string folder, string address, string urls)
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=p050-signing", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            var pfx = Path.Combine(folder, "signing.pfx");
            File.WriteAllBytes(pfx, certificate.Export(X509ContentType.Pfx, ""));

            var settings = new Dictionary<string, string>
            {
                ["ConnectionStrings:DefaultConnection"] = "Server=127.0.0.1,1;Database=UiPathIdentity;User Id=u;Password=p;Connect Timeout=1;TrustServerCertificate=True",
                ["AppSettings:IdentityServerAddress"] = address + "/identity",
                ["AppSettings:WebServer:PathBase"] = "/identity",
                ["AppSettings:WebServer:EnableHttpsRedirect"] = "false",
                ["AppSettings:SigningCredentialSettings:FileLocation:SigningCredential:FilePath"] = pfx,
                ["AppSettings:SigningCredentialSettings:FileLocation:SigningCredential:Password"] = "",
                ["EncryptionSettings:EncryptionKeyPerTenant"] = "false",
                ["EncryptionSettings:EncryptionKey"] = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
            };
            return (Program.CreateWebHostBuilder(new[] { "--urls", urls }).ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(settings)), certificate);
        }

        public async Task DisposeAsync()
        {
            _client?.Dispose();
            if (_host != null)
            {
                await _host.StopAsync();
                _host.Dispose();
            }

            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task StartedProgram_ServesItsKeysLanguagesAndLoggedOutPage_AndReportsTheUnreachableDatabase()
        {
            var keys = JObject.Parse(await _client.GetStringAsync("/identity/.well-known/openid-configuration/jwks"));
            Assert.Equal(_certificate.Thumbprint, (string)keys["keys"][0]["kid"]);

            var languages = JArray.Parse(await _client.GetStringAsync("/identity/api/Language"));
            Assert.Contains(languages, l => (string)l["code"] == "en");

            // Anonymous: no cookie session, so no profile (204), and an API behind a token refuses.
            Assert.Equal(HttpStatusCode.NoContent, (await _client.GetAsync("/identity/api/Account/Profile")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync("/identity/api/Tenant")).StatusCode);

            var loggedOut = await _client.GetStringAsync("/identity/ui/account/LoggedOut");
            Assert.Contains("<h1>Logged Out of UiPath services</h1>", loggedOut);

            // The login page's settings need the database: the server's own error body, 500, which
            // keeps the database's message to the log.
            var login = await _client.GetAsync("/identity/api/Account/Login?returnUrl=%2F");
            Assert.Equal(HttpStatusCode.InternalServerError, login.StatusCode);
            var error = JObject.Parse(await login.Content.ReadAsStringAsync());
            Assert.Equal("InternalServerError", (string)error["StatusDescription"]);
            Assert.Equal("An error has occurred.", (string)error["Message"]);
        }

        [Fact]
        public async Task HostAdminPolicy_NeedsTheClaim_AndNeverPassesTheTemporaryWindowsSignIn()
        {
            var authorization = _host.Services.GetRequiredService<IAuthorizationService>();
            async Task<bool> Allowed(string scheme, params Claim[] claims) => (await authorization.AuthorizeAsync(
                new ClaimsPrincipal(new ClaimsIdentity(claims, scheme)), WebConstants.SecurityPolicies.IsHostAdminAuthenticated)).Succeeded;
            var hostAdmin = new Claim(UiClaims.HostAdmin, "true");

            Assert.True(await Allowed(IdentityConstants.ApplicationScheme, hostAdmin));
            Assert.False(await Allowed(IdentityConstants.ApplicationScheme));
            Assert.False(await Allowed(TempWindowsConstants.WindowsAuthTempCookieScheme, hostAdmin));
        }

        [Fact]
        public async Task SwaggerDocument_ListsTheApi_AndTheUiAddsTheAntiforgeryHeader()
        {
            var document = JObject.Parse(await _client.GetStringAsync("/identity/swagger/v1/swagger.json"));
            Assert.Equal("IS4 V1", (string)document["info"]["title"]);
            Assert.NotNull(document["paths"]["/api/Account/Profile"]);

            var page = await _client.GetStringAsync("/identity/swagger/index.js");
            Assert.Contains("X-XSRF-TOKEN", page);
        }
    }
}
