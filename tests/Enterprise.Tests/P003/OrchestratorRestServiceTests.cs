using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P003;

public class OrchestratorRestServiceTests
{
    private sealed class Server : HttpMessageHandler
    {
        public List<HttpRequestMessage> Requests { get; } = new();
        public Func<HttpRequestMessage, HttpResponseMessage> Answer { get; set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add(request);
            return Task.FromResult(Answer(request));
        }
    }

    private sealed class Clients(HttpMessageHandler handler) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new(handler, disposeHandler: false);
    }

    private sealed class Config(OrchestratorConfiguration config) : IServiceProxy<IAggregatedConfigService>, IAggregatedConfigService
    {
        public IAggregatedConfigService Service => this;
        public AuthenticationMethod OrchestratorAuthenticationMethod => config.AuthenticationMethod;
        public OrchestratorConfiguration OrchestratorConfig => config;
        public bool IsMultitenancyEnabled() => false;
        public void UpdateAuthenticationMethod(bool s2SEnabled) { }
    }

    private sealed class NoCache : IPlatformCache
    {
        public async ValueTask<TValue> GetValueAsync<TValue>(string key, Func<Task<TValue>> fetch, int cacheExpiryInHours = 0) => await fetch();
        public async ValueTask<string> GetTokenForServiceAsync(string serviceName, Func<Task<(string token, DateTime expires)>> fetchTokenInfo) => (await fetchTokenInfo()).token;
    }

    private static OrchestratorRestService Create(Server server) => new(
        NullLogger<OrchestratorRestService>.Instance,
        new Clients(server),
        new Config(new OrchestratorConfiguration { Url = "http://orchestrator.test/" }),
        Options.Create(new IdentityServerConfiguration()),
        Options.Create(new PlatformConfiguration()),
        new OperationContextAccessor(),
        null,
        new NoCache());

    private static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json") };

    [Fact]
    public async Task Test_set_executions_are_read_after_the_marker_in_the_folder_given()
    {
        var server = new Server { Answer = _ => Json("{\"value\":[{\"Id\":8,\"BatchExecutionKey\":\"" + Guid.Empty + "\",\"Status\":\"Passed\"}]}") };
        var service = Create(server);

        var executions = (await service.GetTestSetExecutionsAsync(7, 100, new FolderKeysDto(5, Guid.Parse("11111111-2222-3333-4444-555555555555")))).ToList();

        var request = Assert.Single(server.Requests);
        var query = System.Web.HttpUtility.ParseQueryString(request.RequestUri!.Query);
        Assert.Equal(("/odata/TestSetExecutions", "100"), (request.RequestUri.AbsolutePath, query["$top"]));
        Assert.EndsWith(" 7", query["$filter"]);
        Assert.Equal("5", request.Headers.GetValues("X-UIPATH-OrganizationUnitId").Single());
        Assert.Equal("11111111-2222-3333-4444-555555555555", request.Headers.GetValues("X-UIPATH-FolderKey").Single());
        Assert.Equal(8, Assert.Single(executions).Id);
        Assert.Equal(TestExecutionStatus.Passed, executions[0].Status);
    }

    [Fact]
    public async Task A_missing_test_set_reads_as_none_and_other_refusals_raise_their_status()
    {
        var server = new Server { Answer = r => Json("{}", r.Method == HttpMethod.Get ? HttpStatusCode.NotFound : HttpStatusCode.Conflict) };
        var service = Create(server);

        Assert.Null(await service.GetTestSetAsync(new TestSetKeysDto(3), new FolderKeysDto(1)));
        var error = await Assert.ThrowsAsync<HttpClientApiException>(() => service.CreateTestSetForReleaseVersionAsync(new FolderKeysDto(1), new BuildTestSetRequestMessageDto()));
        Assert.Equal(HttpStatusCode.Conflict, error.StatusCode);
        await Assert.ThrowsAsync<HttpClientApiException>(() => service.GetReleasesForPackageVersionAsync("pkg", "1.0.0"));
    }

    [Fact]
    public async Task The_licence_holds_only_when_the_server_grants_it()
    {
        var server = new Server { Answer = _ => Json("{\"value\":false}") };
        Assert.False(await Create(server).HasTestAutomationLicense());

        server.Answer = _ => Json("{}", HttpStatusCode.ServiceUnavailable);
        await Assert.ThrowsAsync<HttpClientApiException>(() => Create(server).HasTestAutomationLicense());
    }
}
