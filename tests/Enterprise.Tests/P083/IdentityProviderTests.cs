using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using AutoMapper;
using Castle.Core.Logging;
using Enterprise.Tests.P007;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using UiPath.Api.Controllers;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Application.Robot.Interfaces;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Security.IdentityProvider;
using UiPath.Orchestrator.Security.IdentityProvider.Model;
using UiPath.Orchestrator.Security.IdentityProvider.Services;
using Xunit;
using ServerErrorCode = UiPath.Orchestrator.Resources.Enums.ErrorCode;

namespace Enterprise.Tests.P083;

public class IdentityProviderTests
{
    private const string Authority = "https://orchestrator.local";
    private const string Scope = "OR.Robots";
    private const string RobotKey = "robot-key";
    private static readonly Guid ClientId = Guid.NewGuid();
    private static readonly Guid RobotUserKey = Guid.NewGuid();
    private static readonly Guid SessionUserKey = Guid.NewGuid();

    /// <summary>
    /// Settings as the host builds them: app settings, then the client applications of a config file.
    /// </summary>
    private static IdentityProviderSettings Settings(bool enabled = true)
    {
        using var rsa = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=idp", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var configFile = Path.GetTempFileName();
        try
        {
            File.WriteAllText(configFile, $@"<configuration>
  <configSections><section name=""ClientApplications"" type=""{typeof(ClientApplications).AssemblyQualifiedName}"" /></configSections>
  <ClientApplications><add clientId=""{ClientId}"" displayName=""Kibana"" jwtExpirationInSeconds=""600"" /></ClientApplications>
</configuration>");
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["appSettings:IdentityProviderFeature.Enabled"] = enabled.ToString(),
                    ["appSettings:IDP.Authority"] = Authority,
                    ["appSettings:IDP.SigningCertificate"] = Convert.ToBase64String(certificate.Export(X509ContentType.Pfx)),
                    ["appSettings:IDP.Scope"] = $"[\"{Scope}\"]",
                })
                .AddInternalIdentityProviderConfigSection(configFile)
                .Build();
            var settings = new IdentityProviderSettings();
            new ConfigureIdentityProviderSettings(new ConfigurationSettingsProvider(configuration), configuration).Configure(settings);
            return settings;
        }
        finally
        {
            File.Delete(configFile);
        }
    }

    private static ITokenService TokenService(IdentityProviderSettings settings, UiUser sessionUser = null) => new TokenService(
        Options.Create(settings),
        Proxy.Of<IAbpSession>(call => call.Method.Name == "get_TenantId" ? (object)(int?)3 : null),
        new Users(sessionUser),
        new Robots(),
        Proxy.Of<ITenantManager>(call => Task.FromResult((int)call.Arguments[0] == 3 ? new UiTenant { Key = "tenant-3" } : null)));

    private static TokenController Controller(IdentityProviderSettings settings, IKibanaManager kibana = null, UiUser sessionUser = null) => new TokenController(
        TokenService(settings, sessionUser), kibana, NullLogger.Instance,
        new MapperConfiguration(config => config.AddProfile<AccessTokenMappingProfile>()).CreateMapper(), Options.Create(settings));

    private static AccessTokenRequest Request(string secret = RobotKey, string scope = Scope, string clientId = null, string grantType = "client_credentials") =>
        new AccessTokenRequest { grant_type = grantType, client_id = clientId ?? ClientId.ToString(), client_secret = secret, scope = scope };

    private static JwtSecurityToken Validate(IdentityProviderSettings settings, string token, string audience)
    {
        var keys = new JwksController(TokenService(settings)).Get();
        new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(token, new TokenValidationParameters
        {
            ValidIssuer = Authority,
            ValidAudience = audience,
            IssuerSigningKeys = keys.GetSigningKeys(),
        }, out var validated);
        return (JwtSecurityToken)validated;
    }

    [Fact]
    public async Task Post_ClientCredentials_IssuesARobotTokenThatTheJwksVerifies()
    {
        var settings = Settings();

        var token = await Controller(settings).Post(Request());

        Assert.Equal("Bearer", token.TokenType);
        Assert.Equal(600, token.ExpiresIn);
        var jwt = Validate(settings, token.Token, Scope);
        Assert.Equal(RobotUserKey.ToString(), jwt.Claims.Single(c => c.Type == "ruid").Value);
        Assert.Equal("tenant-3", jwt.Claims.Single(c => c.Type == "uip_tid").Value);
        Assert.Equal(ClientId.ToString(), jwt.Claims.Single(c => c.Type == "azp").Value);
        Assert.Equal("1.0", jwt.Claims.Single(c => c.Type == "ver").Value);
        Assert.Equal(TimeSpan.FromSeconds(600), jwt.ValidTo - jwt.IssuedAt);
    }

    [Fact]
    public async Task PostForm_WithoutSecret_IssuesATokenForTheSignedInUser_AndRefusesWithoutOne()
    {
        var settings = Settings();
        var user = new UiUser { Key = SessionUserKey, EmailAddress = "ann@example.com", Name = "Ann", Surname = "Lee" };

        var token = await Controller(settings, sessionUser: user).PostForm(Request(secret: null));

        var jwt = Validate(settings, token.Token, Scope);
        Assert.Equal(SessionUserKey.ToString(), jwt.Subject);
        Assert.Equal("ann@example.com", jwt.Claims.Single(c => c.Type == "email").Value);
        Assert.Equal("Ann Lee", jwt.Claims.Single(c => c.Type == "name").Value);
        Assert.Equal("tenant-3", jwt.Claims.Single(c => c.Type == "uip_tid").Value);
        await Assert.ThrowsAsync<TokenIssuerException>(() => Controller(settings).PostForm(Request(secret: null)));
    }

    [Fact]
    public async Task Post_RefusesDisabledFeature_UnknownScopeClientOrGrant_AndAWrongRobotKey()
    {
        var settings = Settings();
        var controller = Controller(settings);

        await Assert.ThrowsAsync<BadRequestException>(() => Controller(Settings(enabled: false)).Post(Request()));
        await Assert.ThrowsAsync<TokenIssuerException>(() => controller.Post(Request(scope: "OR.Other")));
        await Assert.ThrowsAsync<TokenIssuerException>(() => controller.Post(Request(clientId: Guid.NewGuid().ToString())));
        await Assert.ThrowsAsync<TokenIssuerException>(() => controller.Post(Request(grantType: "password")));
        await Assert.ThrowsAsync<BadRequestException>(() => controller.Post(Request(secret: "other-key")));
    }

    [Fact]
    public void OpenIdConfiguration_NamesTheEndpointsScopesAndAlgorithm()
    {
        var document = new ConfigurationController(TokenService(Settings())).Get();

        Assert.Equal(Authority, document.Issuer);
        Assert.Equal(Authority + "/api/auth/.well-known/Jwks.json", document.JwksUri);
        Assert.Equal(Authority + "/api/auth/oauth/token", document.TokenEndpoint);
        Assert.Equal(new[] { Scope }, document.ScopesSupported);
        Assert.Equal(new[] { "RS256" }, document.IdTokenSigningAlgValuesSupported);
    }

    [Fact]
    public async Task Get_ForKibana_RedirectsWithAnIdToken_AndRefusesAnUnknownRedirect()
    {
        var settings = Settings();
        var kibana = new Kibana();
        var controller = Controller(settings, kibana);

        var result = (RedirectResult)await controller.Get("id_token", "https://kibana.local/cb", ClientId.ToString(), "a b", "n 1", "s&1");

        Assert.Equal("a+b", kibana.UserData);
        var query = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(new Uri(result.Url).Query);
        Assert.Equal("s&1", query["state"]);
        var jwt = Validate(settings, query["id_token"], ClientId.ToString());
        Assert.Equal("user-1", jwt.Subject);
        Assert.Equal("n 1", jwt.Claims.Single(c => c.Type == "nonce").Value);
        var refused = await Assert.ThrowsAsync<BadRequestException>(() => controller.Get("id_token", "https://elsewhere.local/cb", ClientId.ToString(), "a b"));
        Assert.Equal(ServerErrorCode.KibanaIntegrationMisconfigured, refused.Code);
    }

    private sealed class Users : IUserService
    {
        private readonly UiUser _sessionUser;

        public Users(UiUser sessionUser) => _sessionUser = sessionUser;

        public Task<UiUser> GetCurrentUser() => Task.FromResult(_sessionUser);

        public Task<UiUser> GetByExternalLoginAsync(int? tenantId, string loginProvider, string providerKey) =>
            Task.FromResult(tenantId == 3 && loginProvider == "Robot" && providerKey == RobotKey ? new UiUser { Key = RobotUserKey, TenantId = 3 } : null);

        public Task<System.Security.Claims.ClaimsPrincipal> CreateIdentityByUsernameAsync(string username) => throw new NotSupportedException();

        public Task<TenantDto> GetTenantByExternalLogin(string loginProvider, string providerKey) => throw new NotSupportedException();

        public Task<UiPath.Orchestrator.Application.Users.Dto.UserDto> CreateAsync(UiPath.Orchestrator.Application.Users.Dto.UserDto userDto, bool generateRandomPassword) => throw new NotSupportedException();

        public Task UpdateWithRolesAndOuAsync(UiPath.Orchestrator.Application.Users.Dto.UserDto userDto) => throw new NotSupportedException();

        public Task SetActiveAsync(long userId, bool active) => throw new NotSupportedException();
    }

    private sealed class Robots : IRobotAuthenticator
    {
        public Task<RobotLoginContext> GetLoginContextAsync(string licenseKey) =>
            Task.FromResult(licenseKey == RobotKey ? new RobotLoginContext { TenantId = 3 } : null);

        public Task<RobotAuthorizationResult> AuthorizeAsync(string licenseKey) => throw new NotSupportedException();
    }

    private sealed class Kibana : IKibanaManager
    {
        public string UserData { get; private set; }

        public bool ValidRedirect(string redirectTo) => redirectTo.StartsWith("https://kibana.local/", StringComparison.Ordinal);

        public Task<Dictionary<string, string>> DecodeUserDataAsync(string userData)
        {
            UserData = userData;
            return Task.FromResult(new Dictionary<string, string> { ["sub"] = "user-1", ["email"] = "u@example.com", ["fullName"] = "User One", ["group"] = "admins" });
        }

        public Task<bool> KibanaIntegrationEnabledAsync() => throw new NotSupportedException();

        public Task<string> CreateSpaceAsync(string tenantKey, Dictionary<string, object> spaceParameters) => throw new NotSupportedException();

        public Task<Uri> InitiateSingleSignOnAsync(UiUser user, UiTenant tenant) => throw new NotSupportedException();
    }
}
