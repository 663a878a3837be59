using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraApi.Impl;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.JiraApi.Serialization.Post;
using Enterprise.Tests.P036;
using Xunit;

namespace Enterprise.Tests.P240;

public class JiraApiClientTests
{
    private sealed class Clients : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new();
    }

    // The server and cloud clients (parts 099 and 229) give the header; here a bearer token.
    private sealed class TokenJiraClient : JiraApiClientBase
    {
        public TokenJiraClient() : base(NullLogger<JiraApiClientBase>.Instance, new Clients(), null) { }
        protected override Task<AuthenticationHeaderValue> GetAuthHeader() => Task.FromResult(new AuthenticationHeaderValue("Bearer", "token-1"));
    }

    private sealed record Seen(string Method, string PathAndQuery, string Authorization, string Body, string ContentType, string AtlassianToken);

    private static async Task<(LoopbackHttpServer, ConcurrentQueue<Seen>)> ServeAsync(Func<HttpContext, (int, string)> answer)
    {
        var seen = new ConcurrentQueue<Seen>();
        var server = await LoopbackHttpServer.StartAsync(async context =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            seen.Enqueue(new Seen(context.Request.Method, context.Request.Path + context.Request.QueryString, context.Request.Headers.Authorization,
                body, context.Request.ContentType, context.Request.Headers["X-Atlassian-Token"]));
            var (status, json) = answer(context);
            context.Response.StatusCode = status;
            await context.Response.WriteAsync(json);
        });
        return (server, seen);
    }

    private static IJiraApiClient Client(string serverUrl)
    {
        var client = new TokenJiraClient();
        client.Initialize(new JiraConfiguration { ServerUrl = serverUrl });
        return client;
    }

    [Fact]
    public async Task ProjectIssueAndLinkCallsGoUnderTheServerPathWithTheAuthHeader()
    {
        var (server, seen) = await ServeAsync(context => context.Request.Path.Value switch
        {
            "/jira/rest/api/latest/project/AB" => (200, "{\"id\":10,\"key\":\"AB\",\"issueTypes\":[{\"id\":\"3\",\"name\":\"Bug\"}]}"),
            "/jira/rest/api/latest/issue/" => (201, "{\"id\":77,\"key\":\"AB-7\"}"),
            "/jira/rest/api/latest/issueLinkType/" => (200, "{}"),
            _ => (201, ""),
        });
        await using var _ = server;
        var client = Client(server.Url + "/jira");

        var project = await client.GetProjectByPrefixAsync("AB");
        var issue = await client.CreateJiraIssueAsync(new CreateJiraIssue
        {
            Fields = new Field { Project = new Project { Id = "10" }, Summary = "Login fails", IssueType = new Issuetype { Id = "3" } },
        });
        Assert.NotNull(await client.GetJiraIssueLinksAsync());
        await client.CreateJiraIssueLinkAsync(new CreateJiraIssueLink());

        Assert.Equal(("AB", 10), (project.Key, project.Id));
        Assert.Equal(("AB-7", 77), (issue.Key, issue.Id));
        var requests = seen.ToArray();
        Assert.All(requests, r => Assert.Equal("Bearer token-1", r.Authorization));
        var created = JObject.Parse(requests[1].Body);
        Assert.Equal("Login fails", (string)created["fields"]["summary"]);
        Assert.Equal("3", (string)created["fields"]["issuetype"]["id"]);
        Assert.Equal(("POST", "/jira/rest/api/latest/issueLink/"), (requests[3].Method, requests[3].PathAndQuery));
    }

    [Fact]
    public async Task AttachmentIsSentAsMultipartWithTheNoCheckHeader()
    {
        var (server, seen) = await ServeAsync(_ => (200, "[]"));
        await using var _ = server;

        await Client(server.Url).AddAttachmentToIssueAsync(Convert.ToBase64String(new byte[] { 1, 2, 3 }), "AB-7", "shot.png");

        var request = Assert.Single(seen);
        Assert.Equal("/rest/api/latest/issue/AB-7/attachments", request.PathAndQuery);
        Assert.Equal("no-check", request.AtlassianToken);
        Assert.StartsWith("multipart/form-data", request.ContentType);
        Assert.Contains("filename=shot.png", request.Body);
    }

    [Fact]
    public async Task AutomationFieldNamesTheAutomationOrFallsBackToThePlaceholder()
    {
        var (server, seen) = await ServeAsync(_ => (204, ""));
        await using var _ = server;
        var client = Client(server.Url);

        await client.UpdateJiraIssueAutomationAsync("AB-7", "customfield_1", Guid.NewGuid(), "Shop", "Checkout");
        await client.UpdateJiraIssueAutomationAsync("AB-7", "customfield_1", null, "Shop", "Checkout");

        var requests = seen.ToArray();
        Assert.Equal(("PUT", "/rest/api/latest/issue/AB-7"), (requests[0].Method, requests[0].PathAndQuery));
        var assigned = (string)JObject.Parse(requests[0].Body)["fields"]["customfield_1"];
        Assert.StartsWith(AutomationInformationConstants.AUTOMATION_ASSIGNED, assigned);
        Assert.Contains("Project: Shop", assigned);
        Assert.Contains("Test Case: Checkout", assigned);
        Assert.Equal(AutomationInformationConstants.NO_AUTOMATION_ASSIGNED, (string)JObject.Parse(requests[1].Body)["fields"]["customfield_1"]);
    }

    [Fact]
    public async Task DefectCountAsksForTheTotalWithAQuotedJqlQuery()
    {
        var (server, seen) = await ServeAsync(_ => (200, "{\"total\":4,\"issues\":[]}"));
        await using var _ = server;

        var count = await Client(server.Url).GetDefectCount(new DefectCountModel("Jira", "A\"B", "Bug")
        {
            Priority = "High",
            Status = "Done",
            StatusEqual = false,
        });

        Assert.Equal(4, count);
        var query = System.Web.HttpUtility.ParseQueryString(new Uri("http://x" + Assert.Single(seen).PathAndQuery).Query);
        Assert.Equal("0", query["maxResults"]);
        Assert.Equal("project = \"A\\\"B\" and type = \"Bug\" and priority = \"High\" and status != \"Done\"", query["jql"]);
    }

    [Fact]
    public async Task DefectCountWithoutProjectOrTypeIsRefusedBeforeAnyCall()
    {
        var (server, seen) = await ServeAsync(_ => (200, "{\"total\":1}"));
        await using var _ = server;

        var error = await Assert.ThrowsAsync<HttpClientApiException>(() => Client(server.Url).GetDefectCount(new DefectCountModel("Jira", "", "Bug")));

        Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
        Assert.Empty(seen);
    }

    [Fact]
    public async Task FailuresBecomeApiErrors()
    {
        var (server, _) = await ServeAsync(_ => (404, "{\"errorMessages\":[\"No project\"]}"));
        string url;
        await using (server)
        {
            url = server.Url;
            var notFound = await Assert.ThrowsAsync<HttpClientApiException>(() => Client(url).GetProjectByPrefixAsync("ZZ"));
            Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
            Assert.Contains("No project", notFound.ResponseContent);
        }

        var unreachable = await Assert.ThrowsAsync<HttpClientApiException>(() => Client(url).GetProjectByPrefixAsync("AB"));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, unreachable.StatusCode);

        var malformed = await Assert.ThrowsAsync<HttpClientApiException>(() => Client("not a url").GetProjectByPrefixAsync("AB"));
        Assert.Equal(HttpStatusCode.PreconditionFailed, malformed.StatusCode);
    }
}
