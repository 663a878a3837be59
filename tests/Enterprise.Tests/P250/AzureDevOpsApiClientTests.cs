using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.AzureDevOps.Api;
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using Xunit;

namespace Enterprise.Tests.P250;

public class AzureDevOpsApiClientTests
{
    /// <summary>Answers each request from a queue of responses and records what was sent.</summary>
    private sealed class FakeServer : HttpMessageHandler, IHttpClientFactory
    {
        public readonly List<(HttpRequestMessage Request, string Body)> Requests = new();
        public readonly Queue<Func<HttpRequestMessage, HttpResponseMessage>> Responses = new();

        public HttpClient CreateClient(string name) => new(this, false);

        public void Reply(HttpStatusCode status, string json = "{}") =>
            Responses.Enqueue(_ => new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") });

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
            var response = Responses.Dequeue()(request);
            response.RequestMessage = request;
            return response;
        }
    }

    private readonly FakeServer _server = new();

    private IAzureDevOpsApiClient Client() =>
        new AzureDevOpsApiClientFactory(new AzureDevOpsApiClient(NullLogger<AzureDevOpsHttpClient>.Instance, _server))
            .CreateAzureDevOpsApiClient("https://dev.example.test/org", "Proj", "pat");

    private static string Points(params (int id, string plan)[] points) =>
        new JObject { ["points"] = new JArray(points.Select(p => new JObject { ["id"] = p.id, ["testPlan"] = new JObject { ["id"] = p.plan } })) }.ToString();

    [Fact]
    public async Task CreateTestRunsForTestExecution_CreatesOneRunPerPlan()
    {
        _server.Reply(HttpStatusCode.OK, Points((1, "7"), (2, "7"), (3, "9")));
        _server.Reply(HttpStatusCode.OK, "{\"id\":\"100\",\"plan\":{\"id\":\"7\"}}");
        _server.Reply(HttpStatusCode.OK, "{\"id\":\"101\",\"plan\":{\"id\":\"9\"}}");

        var runs = (await Client().CreateTestRunsForTestExecutionAsync(new[] { "5", "6" }, "Nightly", "d", null, null)).ToList();

        Assert.Equal(new[] { "100", "101" }, runs.Select(r => r.Id));
        var (pointsRequest, pointsBody) = _server.Requests[0];
        Assert.Equal("https://dev.example.test/org/Proj/_apis/test/points?api-version=5.0-preview.2", pointsRequest.RequestUri.ToString());
        Assert.Equal(new[] { "5", "6" }, JObject.Parse(pointsBody)["pointsFilter"]["testcaseIds"].Select(t => (string)t));
        Assert.Equal("Basic", pointsRequest.Headers.Authorization.Scheme);
        Assert.Equal(":pat", Encoding.UTF8.GetString(Convert.FromBase64String(pointsRequest.Headers.Authorization.Parameter)));
        var runNames = _server.Requests.Skip(1).Select(r => (string)JObject.Parse(r.Body)["name"]);
        Assert.Equal(new[] { "Nightly - Test run for plan - 7", "Nightly - Test run for plan - 9" }, runNames);
    }

    [Fact]
    public async Task CreateTestResultsForTestCaseInRuns_PostsOnlyToRunsWhosePlanHasPoints()
    {
        _server.Reply(HttpStatusCode.OK, Points((11, "7"), (12, "7")));
        _server.Reply(HttpStatusCode.OK, "{\"count\":2,\"value\":[{},{}]}");
        var runs = new[] { new TestRunDto { Id = "100", Plan = new ShallowReferenceDto { Id = "7" } }, new TestRunDto { Id = "101", Plan = new ShallowReferenceDto { Id = "9" } } };

        var results = await Client().CreateTestResultsForTestCaseInRunsAsync("5", "ok", TestResultOutcome.Passed, null, null, runs);

        Assert.Equal(2, results.Count);
        Assert.Equal(2, _server.Requests.Count);
        var (request, body) = _server.Requests[1];
        Assert.EndsWith("/org/Proj/_apis/test/Runs/100/results?api-version=5.0", request.RequestUri.ToString());
        var posted = JArray.Parse(body);
        Assert.Equal(new[] { "11", "12" }, posted.Select(r => (string)r["testPoint"]["id"]));
        Assert.All(posted, r => Assert.Equal("Passed", (string)r["outcome"]));
    }

    [Fact]
    public async Task SetTestRunState_RetriesOnceOnServerErrorAndGoesOnAfterAFailedRun()
    {
        _server.Reply(HttpStatusCode.InternalServerError);
        _server.Reply(HttpStatusCode.InternalServerError);
        _server.Reply(HttpStatusCode.OK, "{\"id\":\"2\"}");
        var runs = new[] { new TestRunDto { Id = "1" }, new TestRunDto { Id = "2" } };

        await Client().SetTestRunStateAsync(runs, TestRunState.Completed);

        Assert.Equal(3, _server.Requests.Count);
        Assert.All(_server.Requests, r => Assert.Equal(HttpMethod.Patch, r.Request.Method));
        Assert.EndsWith("/_apis/test/runs/2?api-version=5.0", _server.Requests[2].Request.RequestUri.ToString());
        Assert.Equal("{\"state\":\"Completed\"}", _server.Requests[2].Body);
    }

    [Fact]
    public async Task NonAuthoritativeAnswer_IsReportedAsInvalidPersonalAccessToken()
    {
        _server.Reply(HttpStatusCode.NonAuthoritativeInformation, "<html/>");

        var exception = await Assert.ThrowsAsync<HttpClientApiException>(() => Client().PingProjectAsync());

        Assert.Equal(HttpStatusCode.NonAuthoritativeInformation, exception.StatusCode);
        Assert.True(exception.HasInvalidPersonalAccessTokenStatusCode());
        Assert.EndsWith("/org/Proj/_apis?api-version=5.1", _server.Requests[0].Request.RequestUri.ToString());
    }

    [Fact]
    public async Task FailedCall_CarriesStatusAndResponseBody()
    {
        _server.Reply(HttpStatusCode.NotFound, "{\"message\":\"no such query\"}");

        var exception = await Assert.ThrowsAsync<HttpClientApiException>(() => Client().GetQueryAsync("Q"));

        Assert.Equal(HttpStatusCode.NotFound, exception.StatusCode);
        Assert.Equal("{\"message\":\"no such query\"}", exception.ResponseContent);
        Assert.False(exception.HasInvalidPersonalAccessTokenStatusCode());
    }

    [Fact]
    public async Task NetworkFailure_IsWrappedAsHttpClientApiException()
    {
        _server.Responses.Enqueue(_ => throw new HttpRequestException("connection refused"));

        var exception = await Assert.ThrowsAsync<HttpClientApiException>(() => Client().GetRootQueriesAsync());

        Assert.IsType<HttpRequestException>(exception.InnerException);
        Assert.Equal("connection refused", exception.Message);
    }

    [Fact]
    public async Task CreateBugWorkItem_SendsJsonPatchToTheBugType()
    {
        _server.Reply(HttpStatusCode.OK, "{\"id\":42}");

        await Client().CreateBugWorkItemAsync("Broken", "steps");

        var (request, body) = _server.Requests[0];
        Assert.EndsWith("/org/Proj/_apis/wit/workitems/$Bug?api-version=5.0", request.RequestUri.ToString());
        Assert.Equal("application/json-patch+json", request.Content.Headers.ContentType.MediaType);
        var ops = JArray.Parse(body);
        Assert.Equal(new[] { "/fields/System.Title", "/fields/Microsoft.VSTS.TCM.ReproSteps" }, ops.Select(o => (string)o["path"]));
        Assert.All(ops, o => Assert.Equal("add", (string)o["op"]));
    }

    [Fact]
    public async Task AddForwardLinkToWorkItems_LinksEachItemByItsProjectUrl()
    {
        _server.Reply(HttpStatusCode.OK, "{\"id\":1}");

        await Client().AddForwardLinkToWorkItemsAsync("1", new[] { "2", "3" }, "why");

        var (request, body) = _server.Requests[0];
        Assert.Equal(HttpMethod.Patch, request.Method);
        Assert.EndsWith("/org/Proj/_apis/wit/workitems/1?api-version=5.0", request.RequestUri.ToString());
        var ops = JArray.Parse(body);
        Assert.Equal(new[] { "https://dev.example.test/org/Proj/_apis/wit/workItems/2", "https://dev.example.test/org/Proj/_apis/wit/workItems/3" },
            ops.Select(o => (string)o["value"]["url"]));
        Assert.All(ops, o => Assert.Equal("System.LinkTypes.Dependency-forward", (string)o["value"]["rel"]));
        Assert.All(ops, o => Assert.Equal("why", (string)o["value"]["attributes"]["comment"]));
    }

    [Fact]
    public async Task AddAttachment_UploadsThenLinksTheReturnedUrl()
    {
        _server.Reply(HttpStatusCode.OK, "{\"id\":\"0f8fad5b-d9cb-469f-a165-70867728950e\",\"url\":\"https://files.example.test/a/1\"}");
        _server.Reply(HttpStatusCode.OK, "{\"id\":1}");

        await Client().AddAttachmentAsync("1", "log.txt", new byte[] { 1, 2, 3 }, "run log");

        var upload = _server.Requests[0].Request;
        Assert.EndsWith("/org/Proj/_apis/wit/attachments?fileName=log.txt&api-version=5.0", upload.RequestUri.ToString());
        Assert.Equal("application/octet-stream", upload.Content.Headers.ContentType.MediaType);
        var link = JArray.Parse(_server.Requests[1].Body).Single();
        Assert.Equal("AttachedFile", (string)link["value"]["rel"]);
        Assert.Equal("https://files.example.test/a/1", (string)link["value"]["url"]);
    }

    [Fact]
    public async Task UpdateAutomationDetails_WritesTheCustomFields()
    {
        _server.Reply(HttpStatusCode.OK, "{\"id\":1}");

        await Client().UpdateAutomationDetailsAsync("1", "auto-1", "Login test", "Robots");

        var ops = JArray.Parse(_server.Requests[0].Body);
        Assert.Equal(new[] { "/fields/" + AzureConstants.UiPathAutomationIdField, "/fields/" + AzureConstants.UiPathProjectNameField, "/fields/" + AzureConstants.UiPathAutomationTestNameField },
            ops.Select(o => (string)o["path"]));
        Assert.Equal(new[] { "auto-1", "Robots", "Login test" }, ops.Select(o => (string)o["value"]));
    }
}
