using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.MultiTenancy;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Authorization;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Web;
using UiPath.Orchestrator.Security.Auth.Common;
using UiPath.Orchestrator.Security.Auth.Common.Configuration;
using UiPath.Orchestrator.Security.Auth.Common.Extensions;
using UiPath.Orchestrator.Security.Auth.Common.Helpers;
using UiPath.Orchestrator.Security.Auth.Common.UserMapping;
using Xunit;
using Proxy = Enterprise.Tests.P007.Proxy;

namespace Enterprise.Tests.P145;

internal sealed class Settings : ISettingsProvider
{
    public Dictionary<string, string> Values { get; } = new();
    public string GetAppSettingsValue(string key) => Values.TryGetValue(key, out var value) ? value : null;
    public string GetSecureAppSettingsValue(string key) => GetAppSettingsValue(key);
    public string GetConnectionString(string connectionStringName) => null;
    public IEnumerable<KeyValuePair<string, string>> GetAppSettings() => Values;
}

public class SecurityAuthCommonTests
{
    [Fact]
    public void Configurers_ReadTheirSettings_WithTheirDefaults()
    {
        var settings = new Settings();
        var robot = new RobotAccessTokenAuthSettings();
        new ConfigureRobotAccessTokenAuthSettings(settings).Configure(robot);
        Assert.False(robot.Enabled);
        Assert.Equal("Orchestrator", robot.Audience);
        Assert.Equal(string.Empty, robot.Authority);
        Assert.True(robot.RequireHttpsMetadata);

        settings.Values["IdentityServer.CloudIntegration.Enabled"] = "true";
        settings.Values["IdentityServer.Integration.Authority"] = "https://identity.example";
        settings.Values["IdentityServer.Integration.UserOrchestratorApiAudience"] = "OrchestratorApiUserAccess";
        settings.Values["Auth.OAuth.RequireHttpsMetadata"] = "false";
        new ConfigureRobotAccessTokenAuthSettings(settings).Configure(robot);
        Assert.True(robot.Enabled);

        var user = new IdentityServerUserAccessTokenAuthSettings();
        new ConfigureIdentityServerUserAccessTokenAuthSettings(settings).Configure(user);
        Assert.True(user.Enabled);
        Assert.Equal("OrchestratorApiUserAccess", user.Audience);
        Assert.Equal("https://identity.example", user.Authority);
        Assert.False(user.RequireHttpsMetadata);

        var s2s = new IdentityServerS2SAccessTokenAuthSettings();
        new ConfigureIdentityServerS2SAccessTokenAuthSettings(settings).Configure(s2s);
        Assert.False(s2s.Enabled);
        Assert.Equal("https://identity.example", s2s.Authority);

        settings.Values["ExternalAuth.AccessTokenAuth.Enabled"] = "true";
        var multiTenant = new MultiTenantAccessTokenAuthSettings();
        new ConfigureMultiTenantAccessTokenAuthSettings(settings).Configure(multiTenant);
        Assert.True(multiTenant.Enabled);
        Assert.Equal(string.Empty, multiTenant.Audience);

        settings.Values["ExternalAuth.OpenIdConnect.Audience"] = "aud";
        var openId = new MultiTenantOpenIdConnectSettings();
        new ConfigureMultiTenantOpenIdConnectSettings(settings).Configure(openId);
        Assert.False(openId.Enabled);
        Assert.Equal("aud", openId.Audience);

        var system = new SystemOpenIdConnectSettings();
        new ConfigureSystemOpenIdConnectSettings(settings).Configure(system);
        Assert.Equal("code id_token", system.ResponseType);
        Assert.Equal("form_post", system.ResponseMode);
    }

    private static ExternalLoginInfo Login(string provider, params Claim[] claims) =>
        new(new ClaimsPrincipal(new ClaimsIdentity(claims, "test")), provider, "key-1", provider);

    private sealed class LoginFixture
    {
        public List<(string Provider, string Tenant)> Logins { get; } = new();
        public Queue<AbpLoginResultType> Results { get; } = new();
        public IEnumerable<TenantDto> MapperTenants { get; set; } = Array.Empty<TenantDto>();
        public ExternalLoginResult MapResult { get; set; }
        public bool Completed { get; private set; }
        public int? TenantOfMapping { get; private set; }
        private int? _currentTenant;

        public WindowsLoginManager Create()
        {
            var loginManager = Proxy.Of<ILoginManager>(call =>
            {
                Logins.Add((((UserLoginInfo)call.Arguments[0]).LoginProvider, (string)call.Arguments[1]));
                return Task.FromResult(new UiLoginResult(Results.Dequeue()));
            });
            var users = Proxy.Of<IUserService>(call => Task.FromResult(new TenantDto { Id = 3, Name = "ByLogin" }));
            var tenants = Proxy.Of<ITenantService>(call => Task.FromResult(new TenantDto { Id = 4, Name = (string)call.Arguments[0] }));
            var mapper = Proxy.Of<IUserMapper>(call => call.Method.Name == nameof(IUserMapper.GetTenantsAsync)
                ? Task.FromResult(MapperTenants)
                : MapAsync());
            var factory = Proxy.Of<IUserMapperFactory>(call => mapper);
            var current = Proxy.Of<IActiveUnitOfWork>(call =>
            {
                _currentTenant = (int?)call.Arguments[0];
                return new Abp.DisposeAction(() => _currentTenant = null);
            });
            var handle = Proxy.Of<IUnitOfWorkCompleteHandle>(call =>
            {
                if (call.Method.Name == nameof(IUnitOfWorkCompleteHandle.CompleteAsync))
                {
                    Completed = true;
                    return Task.CompletedTask;
                }
                return null;
            });
            var unitOfWork = Proxy.Of<IUnitOfWorkManager>(call => call.Method.Name == "get_Current" ? current : handle);
            return new WindowsLoginManager(loginManager, users, tenants, factory, unitOfWork);
        }

        private Task<ExternalLoginResult> MapAsync()
        {
            TenantOfMapping = _currentTenant;
            return Task.FromResult(MapResult);
        }
    }

    [Fact]
    public async Task WindowsLogin_SignsInKnownUsers_InTheNamedOrStoredTenant()
    {
        var fixture = new LoginFixture();
        fixture.Results.Enqueue(AbpLoginResultType.Success);
        fixture.Results.Enqueue(AbpLoginResultType.InvalidPassword);
        var manager = fixture.Create();

        var (result, tenant) = await manager.LoginAsync(Login("Windows", new Claim(ClaimTypes.Name, "DOMAIN\\ann")), "Named");
        Assert.Equal(AbpLoginResultType.Success, result.Result);
        Assert.Equal("Named", tenant.Name);

        (result, tenant) = await manager.LoginAsync(Login("Windows"));
        Assert.Equal(AbpLoginResultType.InvalidPassword, result.Result);
        Assert.Equal("ByLogin", tenant.Name);
        Assert.Equal(new[] { ("Windows", "Named"), ("Windows", "ByLogin") }, fixture.Logins);

        (result, tenant) = await manager.LoginAsync(Login("Google"));
        Assert.Equal(AbpLoginResultType.UnknownExternalLogin, result.Result);
        Assert.Null(tenant);
        Assert.Equal(2, fixture.Logins.Count);
    }

    [Fact]
    public async Task WindowsLogin_MapsUnknownUsers_AndSignsInOnlyProvisionedOnes()
    {
        var fixture = new LoginFixture
        {
            MapperTenants = new[] { new TenantDto { Id = 7, Name = "Mapped" }, new TenantDto { Id = 8, Name = "Other" } },
            MapResult = ExternalLoginResult.Provisioned,
        };
        fixture.Results.Enqueue(AbpLoginResultType.UnknownExternalLogin);
        fixture.Results.Enqueue(AbpLoginResultType.Success);

        var (result, tenant) = await fixture.Create().LoginAsync(Login("Windows"), "Named");

        Assert.Equal(AbpLoginResultType.Success, result.Result);
        Assert.Equal("Mapped", tenant.Name);
        Assert.Equal(7, fixture.TenantOfMapping);
        Assert.True(fixture.Completed);
        Assert.Equal("Mapped", fixture.Logins.Last().Tenant);

        var notMapped = new LoginFixture { MapperTenants = new[] { new TenantDto { Id = 7, Name = "Mapped" } } };
        notMapped.Results.Enqueue(AbpLoginResultType.UnknownExternalLogin);
        (result, tenant) = await notMapped.Create().LoginAsync(Login("Windows"), "Named");
        Assert.Equal(AbpLoginResultType.UnknownExternalLogin, result.Result);
        Assert.Null(tenant);
        Assert.Single(notMapped.Logins);

        var noTenant = new LoginFixture();
        noTenant.Results.Enqueue(AbpLoginResultType.UnknownExternalLogin);
        (result, _) = await noTenant.Create().LoginAsync(Login("Windows"), "Named");
        Assert.Equal(AbpLoginResultType.UnknownExternalLogin, result.Result);
        Assert.False(noTenant.Completed);
    }

    [Fact]
    public async Task TenantAuthority_IsReadInTheTenantsSession_OnlyForActiveTenants()
    {
        var tenants = new Dictionary<string, UiTenant>
        {
            ["active"] = new UiTenant { Id = 5, IsActive = true },
            ["inactive"] = new UiTenant { Id = 6, IsActive = false },
            ["empty"] = new UiTenant { Id = 9, IsActive = true },
        };
        var tenantManager = Proxy.Of<ITenantManager>(call => Task.FromResult(tenants.GetValueOrDefault((string)call.Arguments[0])));
        int? sessionTenant = null;
        var session = Proxy.Of<IAbpSession>(call =>
        {
            sessionTenant = (int?)call.Arguments[0];
            return new Abp.DisposeAction(() => sessionTenant = null);
        });
        var settings = Proxy.Of<ISettingsService>(call => Task.FromResult(sessionTenant == 5 ? "https://login.example/5" : string.Empty));
        var helper = new TenantAuthorityHelper(tenantManager, session, settings);

        Assert.Equal("https://login.example/5", await helper.FindTenantAuthorityAsync("active"));
        Assert.Null(sessionTenant);
        Assert.Null(await helper.FindTenantAuthorityAsync("inactive"));
        Assert.Null(await helper.FindTenantAuthorityAsync("empty"));
        Assert.Null(await helper.FindTenantAuthorityAsync("missing"));
    }

    [Fact]
    public void TenantKey_ComesFromTheHeader_ElseFromTheToken()
    {
        string header = null;
        var headers = Proxy.Of<IHttpHeadersProvider>(call => header);
        var resolver = new TenantPropertiesResolver(headers);
        string Token(params Claim[] claims) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: claims));

        Assert.Equal("tenant-key", resolver.GetTenantKey(Token(new Claim("sub", "u"), new Claim("prt_id", "tenant-key"))));
        Assert.Equal(string.Empty, resolver.GetTenantKey(Token(new Claim("sub", "host-admin"))));
        Assert.Null(resolver.GetTenantKey(Token(new Claim("client_id", "internal"))));
        Assert.Null(resolver.GetTenantKey(null));

        header = "from-header";
        Assert.Equal("from-header", resolver.GetTenantKey(Token(new Claim("prt_id", "tenant-key"))));
    }

    [Fact]
    public void ExternalLogins_AndIdentities_GiveTheirClaims()
    {
        var windows = Login("Windows", new Claim(ClaimTypes.Upn, "ann@corp"), new Claim("win_temp_login", "1"), new Claim("directory_login", "CORP\\ann"),
            new Claim("http://www.aspnetboilerplate.com/identity/claims/tenantId", "Default"));
        Assert.Equal("ann@corp", windows.GetEmailAddress());
        Assert.Equal("CORP\\ann", windows.GetUsername());
        Assert.Equal((true, "Default"), windows.HasValidTenancyClaim("default"));
        Assert.False(windows.HasValidTenancyClaim("other").valid);
        Assert.Equal("Windows", windows.ToUserLoginInfo().LoginProvider);

        var system = Login("SystemOpenIdConnect", new Claim(ClaimTypes.NameIdentifier, "id", null, "https://issuer.example/"));
        Assert.Equal("https://issuer.example", system.ToUserLoginInfo().LoginProvider);
        Assert.Equal("key-1", system.ToUserLoginInfo().ProviderKey);

        var identity = new ClaimsIdentity(new[]
        {
            new Claim("http://www.aspnetboilerplate.com/identity/claims/organizationUnitId", "12"),
            new Claim("http://www.aspnetboilerplate.com/identity/claims/tenantId", "3"),
            new Claim(Abp.Runtime.Security.AbpClaimTypes.UserId, "not-a-number"),
        });
        Assert.Equal(12, identity.GetOrganizationUnitId());
        Assert.Equal(3, identity.GetTenantId());
        Assert.Null(identity.GetUserId());
        Assert.Equal(3, new ClaimsPrincipal(identity).GetTenantId());
    }
}
