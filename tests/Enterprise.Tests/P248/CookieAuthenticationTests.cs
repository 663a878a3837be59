using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Security.Auth;
using UiPath.Orchestrator.Security.Auth;
using UiPath.Orchestrator.Security.Auth.Common.Configuration;
using UiPath.Orchestrator.Security.Auth.Common.Configuration;
using UiPath.Orchestrator.Startup;
using Xunit;

namespace Enterprise.Tests.P248
{
    /// <summary>
    /// The application cookie as the server configures it, in a test host served under the path
    /// base "/orch". The unit of work comes from the ABP kernel; the tenant store and the security
    /// stamp check (the identity store's job) are test doubles that record what they were asked.
    /// </summary>
    public class CookieAuthenticationTests : IDisposable
    {
        private readonly AbpBootstrapper _abp;
        private readonly Tenants _tenants = new Tenants();
        private readonly StampValidator _stampValidator = new StampValidator();
        private readonly MovableClock _clock = new MovableClock();
        private IHost _host;

        public CookieAuthenticationTests()
        {
            _abp = AbpBootstrapper.Create<AbpKernelModule>(o => o.IocManager = new IocManager());
            _abp.Initialize();
        }

        public void Dispose()
        {
            _host?.Dispose();
            _abp.Dispose();
        }

        private sealed class MovableClock : ISystemClock
        {
            public TimeSpan Ahead { get; set; }
            public DateTimeOffset UtcNow => DateTimeOffset.UtcNow + Ahead;
        }

        private sealed class Tenants : ITenantManager
        {
            public IUnitOfWorkManager UnitOfWork { get; set; }
            public List<(int Tenant, bool MayHaveTenantFilter)> Asked { get; } = new List<(int, bool)>();

            public Task<UiPath.Orchestrator.Core.Model.MultiTenancy.UiTenant> GetByIdAsync(int id) => throw new NotSupportedException();

            public Task<UiPath.Orchestrator.Core.Model.MultiTenancy.UiTenant> FindByTenantNameAsync(string tenantName) => throw new NotSupportedException();

            public Task<bool> IsActiveAsync(int tenantId)
            {
                Asked.Add((tenantId, UnitOfWork.Current.IsFilterEnabled(AbpDataFilters.MayHaveTenant)));
                return Task.FromResult(tenantId != 2);
            }
        }

        private sealed class StampValidator : ISecurityStampValidator
        {
            public IUnitOfWorkManager UnitOfWork { get; set; }
            public List<int?> TenantsOfUnitOfWork { get; } = new List<int?>();

            public Task ValidateAsync(CookieValidatePrincipalContext context)
            {
                TenantsOfUnitOfWork.Add(UnitOfWork.Current.GetTenantId());
                return Task.CompletedTask;
            }
        }

        private async Task<HttpClient> StartAsync(Dictionary<string, string> settings = null)
        {
            var provider = new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(
                (settings ?? new Dictionary<string, string>()).ToDictionary(s => "appSettings:" + s.Key, s => s.Value)).Build());
            var unitOfWork = _abp.IocManager.Resolve<IUnitOfWorkManager>();
            _tenants.UnitOfWork = _stampValidator.UnitOfWork = unitOfWork;
            _host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices((context, services) =>
                {
                    services.AddSingleton<ISettingsProvider>(provider);
                    services.AddSingleton<IConfigureOptions<SystemOpenIdConnectSettings>, ConfigureSystemOpenIdConnectSettings>();
                    services.AddAuthentication(IdentityConstants.ApplicationScheme).AddIdentityCookies();
                    services.AddSingleton<ISystemClock>(_clock);
                    services.AddSingleton(unitOfWork);
                    services.AddSingleton<ITenantManager>(_tenants);
                    services.AddSingleton<ISecurityStampValidator>(_stampValidator);
                    services.ConfigureCookieAuthentication(context.HostingEnvironment, provider);
                })
                .Configure(app =>
                {
                    app.UsePathBase("/orch");
                    app.UseAuthentication();
                    app.Run(HandleAsync);
                })).StartAsync();
            return _host.GetTestServer().CreateClient();
        }

        private static async Task HandleAsync(HttpContext context)
        {
            switch (context.Request.Path.Value)
            {
                case "/signin":
                    var claims = new List<Claim> { new Claim(ClaimTypes.Name, "bob") };
                    if (context.Request.Query.TryGetValue("tenant", out var tenant))
                        claims.Add(new Claim(AbpClaimTypes.TenantId, tenant));
                    await context.SignInAsync(IdentityConstants.ApplicationScheme, new ClaimsPrincipal(new ClaimsIdentity(claims, "test")));
                    return;
                case "/api/jobs":
                    context.Items["UnauthorizedApiCall"] = true;
                    break;
            }

            if (context.Request.Path.Value.EndsWith("/forbid"))
                await context.ForbidAsync(IdentityConstants.ApplicationScheme);
            else if (context.User.Identity?.IsAuthenticated == true)
                await context.Response.WriteAsync("user:" + context.User.Identity.Name);
            else
                await context.ChallengeAsync(IdentityConstants.ApplicationScheme);
        }

        private static async Task<string> SignInAsync(HttpClient client, string query = "")
        {
            var response = await client.GetAsync("/orch/signin" + query);
            return response.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith(".AspNet.ApplicationCookie=")).Split(';')[0];
        }

        private static Task<HttpResponseMessage> GetAsync(HttpClient client, string path, string cookie)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Add("Cookie", cookie);
            return client.SendAsync(request);
        }

        [Fact]
        public async Task Challenge_RedirectsToTheLoginPage_WithAReturnUrlRelativeToThePathBase()
        {
            var client = await StartAsync();

            var response = await client.GetAsync("/orch/queues?id=1");

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("http://localhost/orch/Account/Login?returnUrl=%2Fqueues%3Fid%3D1", response.Headers.Location.ToString());
        }

        [Fact]
        public async Task PackageAndSignalREndpoints_GetBareStatuses_AndMarkedApiCallsAreLeftAlone()
        {
            var client = await StartAsync();

            Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/orch/nuget/feed")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/orch/SignalR/robots")).StatusCode);
            var api = await client.GetAsync("/orch/api/jobs");
            Assert.Equal(HttpStatusCode.OK, api.StatusCode);
            Assert.Null(api.Headers.Location);

            var cookie = await SignInAsync(client);
            Assert.Equal(HttpStatusCode.Forbidden, (await GetAsync(client, "/orch/nuget/forbid", cookie)).StatusCode);
            var denied = await GetAsync(client, "/orch/forbid", cookie);
            Assert.Equal(HttpStatusCode.Redirect, denied.StatusCode);
            Assert.StartsWith("http://localhost/orch/Account/AccessDenied", denied.Headers.Location.ToString());
        }

        [Fact]
        public async Task Cookie_TakesItsNameLifetimeAndSecurityFromTheSettings()
        {
            await StartAsync(new Dictionary<string, string> { ["Auth.Cookie.Expire"] = "15", ["Auth.Cookie.ValidateInterval"] = "120" });
            var cookie = _host.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(IdentityConstants.ApplicationScheme);

            Assert.Equal(".AspNet.ApplicationCookie", cookie.Cookie.Name);
            Assert.Equal(TimeSpan.FromMinutes(15), cookie.ExpireTimeSpan);
            Assert.Equal(CookieSecurePolicy.SameAsRequest, cookie.Cookie.SecurePolicy);
            Assert.Equal(TimeSpan.FromSeconds(120), _host.Services.GetRequiredService<IOptions<SecurityStampValidatorOptions>>().Value.ValidationInterval);
            _host.Dispose();

            await StartAsync(new Dictionary<string, string> { ["Http.RequireSecureCookies"] = "false" });
            cookie = _host.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(IdentityConstants.ApplicationScheme);
            Assert.Equal(CookieSecurePolicy.None, cookie.Cookie.SecurePolicy);
        }

        [Fact]
        public async Task RecentCookie_SkipsTheTenantAndStampChecks()
        {
            var client = await StartAsync();
            var cookie = await SignInAsync(client, "?tenant=2");

            var response = await GetAsync(client, "/orch/home", cookie);

            Assert.Equal("user:bob", await response.Content.ReadAsStringAsync());
            Assert.Empty(_tenants.Asked);
            Assert.Empty(_stampValidator.TenantsOfUnitOfWork);
        }

        [Fact]
        public async Task OlderCookie_OfAnActiveTenant_IsCheckedInThatTenantsUnitOfWork()
        {
            var client = await StartAsync();
            var cookie = await SignInAsync(client, "?tenant=7");
            _clock.Ahead = TimeSpan.FromMinutes(2);

            var response = await GetAsync(client, "/orch/home", cookie);

            Assert.Equal("user:bob", await response.Content.ReadAsStringAsync());
            Assert.Equal(new[] { (7, false) }, _tenants.Asked);
            Assert.Equal(new int?[] { 7 }, _stampValidator.TenantsOfUnitOfWork);
        }

        [Fact]
        public async Task OlderCookie_OfAHostUser_GoesStraightToTheStampCheck()
        {
            var client = await StartAsync();
            var cookie = await SignInAsync(client);
            _clock.Ahead = TimeSpan.FromMinutes(2);

            Assert.Equal("user:bob", await (await GetAsync(client, "/orch/home", cookie)).Content.ReadAsStringAsync());
            Assert.Empty(_tenants.Asked);
            Assert.Equal(new int?[] { null }, _stampValidator.TenantsOfUnitOfWork);
        }

        [Fact]
        public async Task OlderCookie_OfAnInactiveTenant_IsRejectedAndRemoved()
        {
            var client = await StartAsync();
            var cookie = await SignInAsync(client, "?tenant=2");
            _clock.Ahead = TimeSpan.FromMinutes(2);

            var response = await GetAsync(client, "/orch/home", cookie);

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Contains("/Account/Login", response.Headers.Location.ToString());
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNet.ApplicationCookie=;") && c.Contains("expires=Thu, 01 Jan 1970"));
            Assert.Empty(_stampValidator.TenantsOfUnitOfWork);
        }

        [Fact]
        public async Task RefreshedPrincipal_KeepsItsOwnClaims_AndGainsTheOldOnesItLacks()
        {
            await StartAsync();
            var refresh = _host.Services.GetRequiredService<IOptions<SecurityStampValidatorOptions>>().Value.OnRefreshingPrincipal;
            var context = new SecurityStampRefreshingPrincipalContext
            {
                CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "old"), new Claim("ou", "1"), new Claim("ou", "2") })),
                NewPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "new") })),
            };

            await refresh(context);

            Assert.Equal(new[] { "new" }, context.NewPrincipal.FindAll(ClaimTypes.Name).Select(c => c.Value));
            Assert.Equal(new[] { "1", "2" }, context.NewPrincipal.FindAll("ou").Select(c => c.Value));
        }

        [Fact]
        public async Task SystemOpenIdConnect_IsAddedWithItsExternalCookie_OnlyWhenEnabled()
        {
            await StartAsync();
            Assert.Null(await _host.Services.GetRequiredService<IAuthenticationSchemeProvider>().GetSchemeAsync("SystemOpenIdConnect"));
            _host.Dispose();

            await StartAsync(new Dictionary<string, string>
            {
                ["ExternalAuth.System.OpenIdConnect.Enabled"] = "true",
                ["ExternalAuth.System.OpenIdConnect.Authority"] = "http://localhost:9/identity",
                ["ExternalAuth.System.OpenIdConnect.ClientId"] = "orchestrator",
            });

            var scheme = await _host.Services.GetRequiredService<IAuthenticationSchemeProvider>().GetSchemeAsync("SystemOpenIdConnect");
            Assert.Equal(typeof(SystemOpenIdConnectHandler), scheme.HandlerType);
            Assert.Equal("Orchestrator.External", _host.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(IdentityConstants.ExternalScheme).Cookie.Name);
        }
    }
}
