using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Client;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.IdentityServer;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataContracts;
using Xunit;

namespace Enterprise.Tests.P358;

public class IdentityServerTests
{
    private static readonly Guid TenantKey = Guid.NewGuid();

    private static (IdentityServerIntegration Integration, RecordingHandler Handler) Integration(
        Func<HttpRequestMessage, HttpResponseMessage> answer = null, bool onPrem = true, bool enabled = true)
    {
        var handler = new RecordingHandler(answer);
        var api = new IdentityServerApi(new HttpClient(handler), "https://identity.test/", null, true);
        var tenantCache = new TenantCacheStub(new UiTenantCacheItem { Id = 1, TenancyName = "acme", Key = TenantKey.ToString() });
        var integration = new IdentityServerIntegration(
            new IdentityServerClient(api),
            Options.Create(new IdentityServerConfiguration { OnPremEnabled = onPrem, Enabled = enabled }),
            tenantCache,
            NullAbpSession.Instance,
            new UnitOfWorkManagerStub());
        return (integration, handler);
    }

    private static UiUser User(UserType type) => new UiUser
    {
        Key = Guid.NewGuid(), UserName = "ann", Name = "Ann", Surname = "Lee", EmailAddress = "ann@example.com", Type = type,
        Logins = new List<UserLogin> { new UserLogin { LoginProvider = "Windows", ProviderKey = "S-1-5-21-1" }, new UserLogin { LoginProvider = "GroupSID", ProviderKey = "S-1-5-21-2" } }
    };

    [Fact]
    public async Task DeletingAUser_SendsTheDelete_OnlyForIndividualsWhenTheSyncIsOn_AndAMissingUserIsNoError()
    {
        var (integration, handler) = Integration(_ => new HttpResponseMessage(HttpStatusCode.NotFound));
        var person = User(UserType.DirectoryUser);

        await integration.DeleteIdentityServerUserAsync(person);
        await integration.DeleteIdentityServerUserAsync(User(UserType.Group));
        await Integration(onPrem: false).Integration.DeleteIdentityServerUserAsync(person);

        var request = Assert.Single(handler.Requests);
        Assert.Equal((HttpMethod.Delete, $"/api/User/{person.Key}"), (request.Method, request.Path));
    }

    [Fact]
    public async Task CreatingAUser_SendsItInItsTenant_WithItsWindowsLoginOnly()
    {
        var (integration, handler) = Integration(_ => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"succeeded\":true}") });
        var user = User(UserType.DirectoryUser);

        var result = await integration.CreateIdentityServerUserAsync(user, TenantKey.ToString());

        Assert.True(result.Succeeded);
        var request = Assert.Single(handler.Requests);
        Assert.Equal((HttpMethod.Post, "/api/User"), (request.Method, request.Path));
        Assert.Contains($"\"partitionGlobalId\": \"{TenantKey}\"", request.Body);
        Assert.Contains("\"type\": \"directoryUser\"", request.Body);
        Assert.Contains("S-1-5-21-1", request.Body);
        Assert.DoesNotContain("S-1-5-21-2", request.Body);
    }

    [Fact]
    public async Task ARefusedChange_ComesBackAsAFailedResult_NotAnException()
    {
        var (integration, _) = Integration(_ => new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent("{}") });

        var result = await integration.UpdateIdentityServerUserAsync(User(UserType.User), "secret");

        Assert.False(result.Succeeded);
        Assert.Equal("Identity_DefaultError", Assert.Single(result.Errors).Code);
    }

    [Fact]
    public async Task Robots_AreRegisteredUnderTheRobotClient_ThatIsAskedForOnce()
    {
        var (integration, handler) = Integration(request => request.RequestUri.AbsolutePath.EndsWith("WellKnownClients")
            ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"Robot.S2S\":\"robot-client\"}") }
            : new HttpResponseMessage(HttpStatusCode.OK), onPrem: false);
        var robotUser = Guid.NewGuid();

        await integration.CreateRobotAsync(TenantKey.ToString(), robotUser, Guid.NewGuid());
        await integration.DeleteBulkRobotsAsync(new Dictionary<string, Guid> { ["secret"] = robotUser });

        Assert.Equal(new[] { "/api/Client/WellKnownClients", "/api/RobotProperties", "/api/RobotProperties/BulkDelete" }, handler.Requests.Select(r => r.Path));
        Assert.Contains("\"clientId\": \"robot-client\"", handler.Requests[1].Body);
    }

    [Fact]
    public async Task LoginAttempts_AreAnEmptyPage_WhenTheSyncIsOff_AndAskedWithTheirSortOrder()
    {
        var (off, _) = Integration(onPrem: false);
        var (on, handler) = Integration(_ => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"totalCount\":0,\"results\":[]}") });
        var user = User(UserType.DirectoryUser);

        Assert.Equal(0, (await off.GetLoginAttemptsAsync(user)).TotalCount);
        await on.GetLoginAttemptsAsync(user, top: 5, desc: true);

        Assert.Equal($"/api/UserLoginAttempt/{user.Key}?userSid=S-1-5-21-1&top=5&sortOrder=desc", Assert.Single(handler.Requests).Path);
    }

    [Fact]
    public async Task ServiceStatuses_BecomeTheCoresExceptions()
    {
        Task Call(HttpStatusCode status) => AutorestClientHelpers.InvokeMethodAsync(() => Task.FromResult(new Microsoft.Rest.HttpOperationResponse
        {
            Response = new HttpResponseMessage(status) { Content = new StringContent("") }
        }));

        await Assert.ThrowsAsync<NotFoundException>(() => Call(HttpStatusCode.NotFound));
        await Assert.ThrowsAsync<BadRequestException>(() => Call(HttpStatusCode.BadRequest));
        await Assert.ThrowsAsync<UiPath.Core.Exceptions.IdentityServerException>(() => Call(HttpStatusCode.Conflict));
        await Call(HttpStatusCode.NoContent);
    }

    [Fact]
    public async Task PasswordSignIn_GetsAUserTokenInTheTenant_FromTheDiscoveredTokenEndpoint_AndNoneWhenRefused()
    {
        string Answer(HttpRequestMessage request) => request.RequestUri.AbsolutePath switch
        {
            "/.well-known/openid-configuration" => "{\"issuer\":\"https://identity.test\",\"token_endpoint\":\"https://identity.test/connect/token\",\"jwks_uri\":\"https://identity.test/jwks\"}",
            "/jwks" => "{\"keys\":[]}",
            _ => request.Content.ReadAsStringAsync().Result.Contains("password=good") ? "{\"access_token\":\"token-1\"}" : "{\"error\":\"invalid_grant\"}"
        };
        var handler = new RecordingHandler(request => new HttpResponseMessage(request.RequestUri.AbsolutePath == "/connect/token" && !request.Content.ReadAsStringAsync().Result.Contains("password=good") ? HttpStatusCode.BadRequest : HttpStatusCode.OK)
        {
            Content = new StringContent(Answer(request), System.Text.Encoding.UTF8, "application/json")
        });
        var factory = new ClientFactory(handler);
        var configuration = Options.Create(new IdentityServerConfiguration { Authority = "https://identity.test", RopcClientId = "Orchestrator.Ropc", RopcClientSecret = "s" });
        var client = new IdentityServerRopcClient(configuration, Microsoft.Extensions.Logging.Abstractions.NullLogger<IdentityServerRopcClient>.Instance,
            new IdentityServerDiscoveryClient(configuration, factory), factory);

        Assert.Equal("token-1", await client.GetUserToken("ann", "good", TenantKey.ToString()));
        Assert.Null(await client.GetUserToken("ann", "bad", TenantKey.ToString()));
        Assert.Contains("acr_values=tenant%3A" + TenantKey, handler.Requests.First(r => r.Path == "/connect/token").Body);
    }

    private sealed class ClientFactory : IHttpClientFactory
    {
        private readonly HttpMessageHandler _handler;

        public ClientFactory(HttpMessageHandler handler) => _handler = handler;

        public HttpClient CreateClient(string name) => new HttpClient(_handler, false);
    }

    private sealed class TenantCacheStub : ITenantCache
    {
        private readonly TenantCacheItem _item;

        public TenantCacheStub(TenantCacheItem item) => _item = item;

        public TenantCacheItem Get(int tenantId) => _item;

        public TenantCacheItem GetOrNull(int tenantId) => _item;
        public TenantCacheItem GetOrNull(string tenancyName) => _item;
    }

    private sealed class UnitOfWorkManagerStub : IUnitOfWorkManager
    {
        public IActiveUnitOfWork Current => null;

        public IUnitOfWorkCompleteHandle Begin() => throw new NotSupportedException();

        public IUnitOfWorkCompleteHandle Begin(System.Transactions.TransactionScopeOption scope) => throw new NotSupportedException();

        public IUnitOfWorkCompleteHandle Begin(UnitOfWorkOptions options) => throw new NotSupportedException();
    }
}
