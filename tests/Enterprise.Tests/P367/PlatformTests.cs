using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Platform;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.Platform.Services;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P367;

public class PlatformTests
{
    private static readonly Guid Account = Guid.NewGuid();

    private sealed class Clock : ISystemClock
    {
        public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// The platform's own registration (AddPlatform) over settings that point the identity server,
    /// the license resource manager and the accountant at the loopback server.
    /// </summary>
    private static ServiceProvider Platform(LoopbackServer server, bool integration)
    {
        var settings = new Dictionary<string, string>
        {
            ["Platform:IntegrationEnabled"] = integration.ToString(),
            ["Platform:ResourceManagerUrl"] = server.Url + "/lrm/{0}",
            ["Platform:AccountantUrl"] = server.Url + "/la/{0}",
            ["Orchestrator:ClientId"] = "tm-s2s",
            ["Orchestrator:ClientSecret"] = "tm-secret",
            ["UiPath.TestManagementHub.IdentityServer:Authority"] = server.Url,
        };
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<ISystemClock, SystemClock>()
            .AddSingleton<IHttpContextAccessor, HttpContextAccessor>()
            .AddSingleton<IOperationContextAccessor, OperationContextAccessor>()
            .Configure<IdentityServerConfiguration>(o => o.Authority = server.Url)
            .Configure<PlatformConfiguration>(configuration.GetSection("Platform"))
            .Configure<BasicConfiguration>(_ => { });
        services.AddPlatform(configuration);
        return services.BuildServiceProvider();
    }

    private static (int, string) Token(string path) =>
        path == "/connect/token" ? (200, "{\"access_token\":\"s2s\",\"token_type\":\"Bearer\",\"expires_in\":3600}") : (404, "{}");

    [Fact]
    public async Task OmsAndGwsCallbacksPostThePayloadWithOneCachedServiceToken()
    {
        using var server = new LoopbackServer((method, path, body) => path.StartsWith("/callback") ? (200, "{}") : Token(path));
        await using var provider = Platform(server, integration: false);
        using var scope = provider.CreateScope();

        await scope.ServiceProvider.GetRequiredService<IOmsService>().UpdateStatusOnOmsAsync(server.Url + "/callback/oms", new OmsRequestDto { Status = "Deleted" });
        await scope.ServiceProvider.GetRequiredService<IOmsService>().UpdateStatusOnOmsAsync(server.Url + "/callback/oms", new OmsRequestDto { Status = "Deleted" });
        await scope.ServiceProvider.GetRequiredService<IGwsService>().UpdateTenantMigrationStatusOnGwsAsync(server.Url + "/callback/gws", TenantMigrationResponse.Successful());

        var requests = server.Requests.ToArray();
        var oms = requests.Where(r => r.Path == "/callback/oms").ToArray();
        Assert.Equal(2, oms.Length);
        Assert.All(oms, r => Assert.Equal("Bearer s2s", r.Authorization));
        Assert.Contains("\"status\":\"Deleted\"", oms[0].Body);
        Assert.Single(requests, r => r.Path == "/callback/gws");
        // OMS and GWS are two services: one token each, the second OMS call takes the cached one.
        Assert.Equal(2, requests.Count(r => r.Path == "/connect/token"));
        await Assert.ThrowsAsync<ArgumentNullException>(() => scope.ServiceProvider.GetRequiredService<IOmsService>().UpdateStatusOnOmsAsync(" ", new OmsRequestDto()));
    }

    [Fact]
    public async Task WithoutPlatformIntegrationNoUserIsLicensedAndNoLicenseServerIsAsked()
    {
        using var server = new LoopbackServer((_, path, _) => Token(path));
        await using var provider = Platform(server, integration: false);
        using var scope = provider.CreateScope();

        var licensing = scope.ServiceProvider.GetRequiredService<ILicensingService>();
        Assert.IsType<NullLicensingService>(licensing);
        Assert.False(await licensing.StartUserSessionAsync(Guid.NewGuid()));
        Assert.Empty(server.Requests);
    }

    private static string LicenseToken(params string[] units) => new JwtSecurityTokenHandler().WriteToken(
        new JwtSecurityToken(claims: units.Select(u => new Claim("lic", u))));

    [Theory]
    [InlineData(true, 200, "TMU", true)]
    [InlineData(true, 200, "RPA", false)]
    [InlineData(true, 500, "TMU", false)]
    [InlineData(false, 200, "", true)]
    public async Task SessionLicenseFollowsTheAccountStatusAndTheAccountantToken(bool userLicensing, int accountantStatus, string unit, bool licensed)
    {
        using var server = new LoopbackServer((method, path, body) => path switch
        {
            _ when path == $"/lrm/{Account}" => (200, $"{{\"enabled\":{userLicensing.ToString().ToLowerInvariant()}}}"),
            _ when path.StartsWith($"/la/{Account}/") => (accountantStatus, $"{{\"license_token\":\"{LicenseToken(unit)}\"}}"),
            _ => Token(path)
        });
        await using var provider = Platform(server, integration: true);
        using var scope = provider.CreateScope();
        using var context = provider.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c.WithAccount(Account, "account"));
        var session = Guid.NewGuid();

        Assert.Equal(licensed, await scope.ServiceProvider.GetRequiredService<ILicensingService>().StartUserSessionAsync(session));
        if (userLicensing)
        {
            var start = server.Requests.Single(r => r.Path == $"/la/{Account}/{session}");
            Assert.Equal("POST", start.Method);
            Assert.Contains("\"licenseUnits\":[\"TMU\"]", start.Body);
        }
    }

    [Fact]
    public async Task WithoutAnAccountInContextTheSessionIsNotLicensed()
    {
        using var server = new LoopbackServer((_, path, _) => Token(path));
        await using var provider = Platform(server, integration: true);
        using var scope = provider.CreateScope();

        Assert.False(await scope.ServiceProvider.GetRequiredService<ILicensingService>().StartUserSessionAsync(Guid.NewGuid()));
        Assert.Empty(server.Requests);
    }

    [Fact]
    public async Task TokensAreCachedUntilFiveMinutesBeforeTheyExpireAndEmptyOnesAreNot()
    {
        var clock = new Clock();
        var cache = new PlatformCache(clock, NullLogger<PlatformCache>.Instance);
        var fetches = 0;
        Task<(string, DateTime)> Fetch() => Task.FromResult(($"token{++fetches}", clock.UtcNow.UtcDateTime.AddMinutes(10)));

        Assert.Equal("token1", await cache.GetTokenForServiceAsync("oms", Fetch));
        clock.UtcNow = clock.UtcNow.AddMinutes(4);
        Assert.Equal("token1", await cache.GetTokenForServiceAsync("oms", Fetch));
        clock.UtcNow = clock.UtcNow.AddMinutes(2);
        Assert.Equal("token2", await cache.GetTokenForServiceAsync("oms", Fetch));

        Assert.Null(await cache.GetTokenForServiceAsync("gws", () => Task.FromResult<(string, DateTime)>((null, DateTime.MaxValue))));
        Assert.Null(await cache.GetValueAsync<string>("failing", () => throw new InvalidOperationException()));
        Assert.Equal("value", await cache.GetValueAsync("failing", () => Task.FromResult("value")));
    }

    [Fact]
    public async Task AUserIsAnAdministratorWhenTheDirectoryPutsThemInTheAdministratorsGroup()
    {
        var admin = Guid.NewGuid();
        using var server = new LoopbackServer((method, path, body) =>
            path == $"/api/Directory/GroupMembership/{Account}"
                ? (200, body.Contains(admin.ToString()) ? "[{\"Name\":\"Everyone\"},{\"Name\":\"Administrators\"}]" : "[{\"Name\":\"Everyone\"}]")
                : (404, "{}"));
        await using var provider = Platform(server, integration: false);
        using var scope = provider.CreateScope();
        var identity = scope.ServiceProvider.GetRequiredService<IIdentityService>();

        Assert.True(await identity.IsInAdminstratorsAsync(Account, admin));
        Assert.False(await identity.IsInAdminstratorsAsync(Account, Guid.NewGuid()));
    }

    [Fact]
    public async Task PasswordGrantReturnsTheIssuedTokenAndNullWhenRefused()
    {
        using var server = new LoopbackServer((method, path, body) =>
            body.Contains("password=right") ? (200, "{\"access_token\":\"user-token\",\"token_type\":\"Bearer\",\"expires_in\":60}") : (400, "{\"error\":\"invalid_grant\"}"));
        await using var provider = Platform(server, integration: false);
        var options = Options.Create(new IdentityServerConfiguration { Authority = server.Url, IdentityServerClientId = "tm", IdentityServerClientSecret = "secret" });
        var client = provider.GetRequiredService<UiPath.TestManagementHub.Platform.Abstractions.Clients.IOAuthClient>();
        var service = new OAuthService(client, null, options, provider.GetRequiredService<IOperationContextAccessor>(), NullLogger<OAuthService>.Instance, provider.GetRequiredService<IPlatformCache>());

        var token = await service.AuthenticateWithPasswordGrantAsync(new PasswordGrantRequest { UserName = "ann", Password = "right" });
        Assert.Equal("user-token", token.AccessToken);
        Assert.Equal(60, token.ExpiresIn);
        Assert.Contains("scope=Testmanager+IdentityServerApi", server.Requests.First().Body);
        Assert.Null(await service.AuthenticateWithPasswordGrantAsync(new PasswordGrantRequest { UserName = "ann", Password = "wrong" }));
    }
}
