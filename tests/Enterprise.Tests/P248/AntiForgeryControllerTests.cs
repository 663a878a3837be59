using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Abp.Web.Security.AntiForgery;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Controllers;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Authorization;
using Xunit;

namespace Enterprise.Tests.P248
{
    /// <summary>
    /// /AntiForgery/Token served by MVC under the path base "/orch", with the framework's
    /// anti-forgery manager and the authentication settings read from the settings provider.
    /// </summary>
    public class AntiForgeryControllerTests
    {
        private static async Task<string> GetTokenCookieAsync(Dictionary<string, string> settings)
        {
            var provider = new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(
                settings.ToDictionary(s => "appSettings:" + s.Key, s => s.Value)).Build());
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddSingleton<ISettingsProvider>(provider);
                    services.AddSingleton<IConfigureOptions<GlobalAuthenticationSettings>, ConfigureGlobalAuthenticationSettings>();
                    services.AddSingleton<IAbpAntiForgeryConfiguration, AbpAntiForgeryConfiguration>();
                    services.AddSingleton<IAbpAntiForgeryManager, AbpAntiForgeryManager>();
                    services.AddControllers().AddApplicationPart(typeof(AntiForgeryController).Assembly);
                })
                .Configure(app =>
                {
                    app.UsePathBase("/orch");
                    app.UseRouting();
                    app.UseEndpoints(endpoints => endpoints.MapControllers());
                })).StartAsync();

            var response = await host.GetTestServer().CreateClient().GetAsync("/orch/AntiForgery/Token");

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            return Assert.Single(response.Headers.GetValues("Set-Cookie"));
        }

        [Fact]
        public async Task Token_SetsTheTokenCookieUnderThePathBase()
        {
            var cookie = await GetTokenCookieAsync(new Dictionary<string, string>());

            Assert.Matches("^XSRF-TOKEN=[0-9a-f-]{36}; path=/orch$", cookie);
        }

        [Fact]
        public async Task Token_WithoutPathBaseCookies_SetsTheCookieForTheWholeSite()
        {
            var cookie = await GetTokenCookieAsync(new Dictionary<string, string> { ["Auth.Cookie.UsePathBase"] = "false" });

            Assert.Matches("^XSRF-TOKEN=[^;]+; path=/$", cookie);
        }
    }
}
