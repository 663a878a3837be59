using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Configuration;
using Xunit;

namespace Enterprise.Tests.P178
{
    public class CustomCookieAuthTests
    {
        private const string Cookie = "CORPSSOCOOKIE=user_id=jdoe&kenmu_joretsu=sales";

        private static Dictionary<string, string> Enabled(bool cache = false) => new Dictionary<string, string>
        {
            ["CustomSsoCookie.Enabled"] = "true",
            ["CustomSsoCookie.CookieName"] = "CORPSSOCOOKIE",
            ["CustomSsoCookie.CacheToApplicationCookie"] = cache ? "true" : "false",
        };

        [Fact]
        public async Task Sso_cookie_signs_in_the_user_named_by_its_id_and_function()
        {
            var users = new UserService();
            using var host = await StartAsync(users, Enabled());

            var response = await SendAsync(host, Cookie);

            Assert.Equal("jdoe_sales", await response.Content.ReadAsStringAsync());
            Assert.Equal(new[] { "jdoe_sales" }, users.Asked);
            Assert.False(response.Headers.Contains("Set-Cookie"));
        }

        [Fact]
        public async Task Signed_in_user_is_cached_to_the_application_cookie_when_asked()
        {
            using var host = await StartAsync(new UserService(), Enabled(cache: true));

            var response = await SendAsync(host, Cookie);

            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore." + IdentityConstants.ApplicationScheme + "="));
        }

        [Theory]
        [InlineData("CORPSSOCOOKIE=user_id=jdoe")]
        [InlineData("OTHER=user_id=jdoe&kenmu_joretsu=sales")]
        public async Task Cookie_without_both_keys_leaves_the_request_anonymous(string cookie)
        {
            var users = new UserService();
            using var host = await StartAsync(users, Enabled());

            Assert.Equal("anonymous", await (await SendAsync(host, cookie)).Content.ReadAsStringAsync());
            Assert.Empty(users.Asked);
        }

        [Fact]
        public async Task Failed_user_lookup_leaves_the_request_anonymous()
        {
            using var host = await StartAsync(new UserService { Fail = true }, Enabled());

            Assert.Equal("anonymous", await (await SendAsync(host, Cookie)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Default_cookie_name_is_read_when_none_is_set()
        {
            var settings = Enabled();
            settings.Remove("CustomSsoCookie.CookieName");
            using var host = await StartAsync(new UserService(), settings);

            Assert.Equal("jdoe_sales", await (await SendAsync(host, Cookie)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Disabled_setting_adds_no_middleware()
        {
            var users = new UserService();
            var settings = Enabled();
            settings.Remove("CustomSsoCookie.Enabled");
            using var host = await StartAsync(users, settings);

            Assert.Equal("anonymous", await (await SendAsync(host, Cookie)).Content.ReadAsStringAsync());
            Assert.Empty(users.Asked);
        }

        private static Task<IHost> StartAsync(IUserService users, Dictionary<string, string> settings) =>
            new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddSingleton(users);
                    services.AddAuthentication(IdentityConstants.ApplicationScheme).AddCookie(IdentityConstants.ApplicationScheme);
                })
                .Configure(app =>
                {
                    app.UseAuthentication();
                    app.UseCustomCookieAuth(new Settings(settings));
                    app.Run(context => context.Response.WriteAsync(context.User?.Identity?.IsAuthenticated == true ? context.User.Identity.Name : "anonymous"));
                })).StartAsync();

        private static Task<HttpResponseMessage> SendAsync(IHost host, string cookie)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/");
            request.Headers.Add("Cookie", cookie);
            return host.GetTestClient().SendAsync(request);
        }

        private sealed class UserService : IUserService
        {
            public List<string> Asked { get; } = new List<string>();

            public bool Fail { get; set; }

            public Task<UiPath.Orchestrator.Application.MultiTenancy.Dto.TenantDto> GetTenantByExternalLogin(string loginProvider, string providerKey) => throw new NotSupportedException();

            public Task<UiPath.Orchestrator.Core.Model.Authentication.UiUser> GetCurrentUser() => throw new NotSupportedException();

            public Task<UiPath.Orchestrator.Core.Model.Authentication.UiUser> GetByExternalLoginAsync(int? tenantId, string loginProvider, string providerKey) => throw new NotSupportedException();

            public Task<UiPath.Orchestrator.Application.Users.Dto.UserDto> CreateAsync(UiPath.Orchestrator.Application.Users.Dto.UserDto userDto, bool generateRandomPassword) => throw new NotSupportedException();

            public Task UpdateWithRolesAndOuAsync(UiPath.Orchestrator.Application.Users.Dto.UserDto userDto) => throw new NotSupportedException();

            public Task SetActiveAsync(long userId, bool active) => throw new NotSupportedException();

            public Task<ClaimsPrincipal> CreateIdentityByUsernameAsync(string username)
            {
                Asked.Add(username);
                if (Fail)
                {
                    throw new InvalidOperationException("no such user");
                }
                return Task.FromResult(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, IdentityConstants.ApplicationScheme)));
            }
        }

        private sealed class Settings : ISettingsProvider
        {
            private readonly Dictionary<string, string> _values;

            public Settings(Dictionary<string, string> values) => _values = values;

            public string GetAppSettingsValue(string key) => _values.TryGetValue(key, out var value) ? value : null;

            public string GetSecureAppSettingsValue(string key) => GetAppSettingsValue(key);

            public string GetConnectionString(string connectionStringName) => null;

            public IEnumerable<KeyValuePair<string, string>> GetAppSettings() => _values;
        }
    }
}
