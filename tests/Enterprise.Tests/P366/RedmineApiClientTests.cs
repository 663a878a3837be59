using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.RedmineApi.Impl;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;
using Enterprise.Tests.P036;
using Xunit;

namespace Enterprise.Tests.P366;

public class RedmineApiClientTests
{
    private sealed class Clients : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new();
    }

    private sealed class ReversingProtection : IDataProtectionService
    {
        public Task<string> ProtectAsync(string plainText) => Task.FromResult(new string(plainText.Reverse().ToArray()));
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(new string(protectedString.Reverse().ToArray()));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) => throw new NotSupportedException();
    }

    private sealed record Seen(string Method, string PathAndQuery, string Authorization, string Body);

    private static async Task<(LoopbackHttpServer, ConcurrentQueue<Seen>)> ServeAsync(Func<string, (int, string)> answer)
    {
        var seen = new ConcurrentQueue<Seen>();
        var server = await LoopbackHttpServer.StartAsync(async context =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            var pathAndQuery = context.Request.Path + context.Request.QueryString;
            seen.Enqueue(new Seen(context.Request.Method, pathAndQuery, context.Request.Headers.Authorization, body));
            var (status, json) = answer(pathAndQuery);
            context.Response.StatusCode = status;
            await context.Response.WriteAsync(json);
        });
        return (server, seen);
    }

    private static IRedmineApiClient Client(string serverUrl)
    {
        var client = new RedmineApiClient(NullLogger<RedmineApiClient>.Instance, new Clients(), new ReversingProtection());
        client.Initialize(new RedmineConfiguration { ServerUrl = serverUrl, Username = "ann", EncryptedPassword = "terces" });
        return client;
    }

    [Fact]
    public async Task TrackersOfAProjectAreReadWithBasicAuthentication()
    {
        var (server, seen) = await ServeAsync(_ => (200, "{\"project\":{\"id\":5,\"identifier\":\"shop\",\"trackers\":[{\"id\":1,\"name\":\"Bug\"},{\"id\":2,\"name\":\"Feature\"}]}}"));
        await using var _ = server;

        var trackers = await Client(server.Url + "/redmine").GetRedmineTrackersByProjectIdentifierAsync("shop");

        Assert.Equal(new[] { "Bug", "Feature" }, trackers.Select(t => t.Name));
        var request = Assert.Single(seen);
        Assert.Equal("/redmine/projects/shop.json?include=trackers", request.PathAndQuery);
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ann:secret")), request.Authorization);
    }

    [Fact]
    public async Task ErrorsOfTheServerBecomeTheConnectorsErrors()
    {
        var (server, _) = await ServeAsync(path => path.StartsWith("/projects/gone") ? (404, "") : (401, ""));
        string url;
        await using (server)
        {
            url = server.Url;
            var notFound = await Assert.ThrowsAsync<HttpClientApiException>(() => Client(url).GetRedmineProjectByProjectIdentifierAsync("gone"));
            Assert.Equal((HttpStatusCode.NotFound, ErrorCodes.ResponseError_RedmineApi_Project_Not_Found), (notFound.StatusCode, notFound.Message));

            var refused = await Assert.ThrowsAsync<HttpClientApiException>(() => Client(url).GetRedmineProjectByProjectIdentifierAsync("shop"));
            Assert.Equal((HttpStatusCode.Unauthorized, ErrorCodes.Validation_Redmine_Wrong_Username_Or_Password), (refused.StatusCode, refused.Message));
        }

        var unreachable = await Assert.ThrowsAsync<HttpClientApiException>(() => Client(url).GetRedmineProjectByProjectIdentifierAsync("shop"));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, unreachable.StatusCode);
    }

    private static string Page(int total, params (int Id, string Created, string Updated)[] issues) =>
        new JObject
        {
            ["total_count"] = total,
            ["issues"] = new JArray(issues.Select(i => new JObject { ["id"] = i.Id, ["created_on"] = i.Created, ["updated_on"] = i.Updated })),
        }.ToString();

    [Fact]
    public async Task CreatedAndUpdatedListingsPageThroughAndSplitTheIssues()
    {
        const string t1 = "2026-01-01T10:00:00Z", t2 = "2026-01-02T10:00:00Z";
        var firstPage = Enumerable.Range(1, 10).Select(i => (i, t1, i % 2 == 0 ? t2 : t1)).ToArray();
        var (server, seen) = await ServeAsync(path => path.Contains("offset=0") ? (200, Page(11, firstPage)) : (200, Page(11, (11, t1, t2))));
        await using var _ = server;
        var client = Client(server.Url);
        var since = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        var created = new List<int>();
        await foreach (var issue in await client.GetRedmineIssuesByProjectIdAndTrackerIdsAndCreatedAfterAsync(5, new[] { 1, 3 }, since))
        {
            created.Add(issue.Id);
        }
        var updated = new List<int>();
        await foreach (var issue in await client.GetRedmineIssuesByProjectIdAndTrackerIdsAndUpdatedAfterAsync(5, new[] { 1 }, since))
        {
            updated.Add(issue.Id);
        }

        Assert.Equal(new[] { 1, 3, 5, 7, 9 }, created);
        Assert.Equal(new[] { 2, 4, 6, 8, 10, 11 }, updated);
        var requests = seen.Select(r => r.PathAndQuery).ToArray();
        Assert.Equal("/issues.json?project_id=5&tracker_id=1%7C3&created_on=%3E%3D2026-01-01T00:00:00Z&limit=10&offset=0", requests[0]);
        Assert.EndsWith("&limit=10&offset=10", requests[1]);
        Assert.Contains("updated_on=%3E%3D", requests[2]);
        Assert.Equal(4, requests.Length);
    }

    [Fact]
    public async Task ListingNeedsAProjectAndTrackers()
    {
        var client = Client("http://127.0.0.1:1/");
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetRedmineIssuesByProjectIdAndTrackerIdsAndCreatedAfterAsync(0, new[] { 1 }, DateTime.UtcNow));
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetRedmineIssuesByProjectIdAndTrackerIdsAndUpdatedAfterAsync(5, Array.Empty<int>(), DateTime.UtcNow));
    }

    [Fact]
    public async Task IssueIsCreatedOpenThenGetsAnAttachmentAndARelation()
    {
        var (server, seen) = await ServeAsync(path => path switch
        {
            "/issues.json" => (201, "{\"issue\":{\"id\":42,\"subject\":\"Login fails\"}}"),
            "/uploads.json?filename=log.txt" => (201, "{\"upload\":{\"token\":\"7.abc\"}}"),
            _ => (204, ""),
        });
        await using var _ = server;
        var client = Client(server.Url);

        var issue = await client.CreateRedmineIssueAsync(5, 1, "Login fails", "Steps");
        await client.AddAttachmentAsync(42, "log.txt", Encoding.UTF8.GetBytes("trace"), "text/plain");
        await client.AddRelatedIssueAsync(42, 40);

        Assert.Equal(42, issue.Id);
        var requests = seen.ToArray();
        var created = JObject.Parse(requests[0].Body)["issue"];
        Assert.Equal((5, 1, 1, "Login fails"), ((int)created["project_id"], (int)created["tracker_id"], (int)created["status_id"], (string)created["subject"]));
        Assert.Equal(("POST", "trace"), (requests[1].Method, requests[1].Body));
        Assert.Equal(("PUT", "/issues/42.json"), (requests[2].Method, requests[2].PathAndQuery));
        var upload = JObject.Parse(requests[2].Body)["issue"]["uploads"][0];
        Assert.Equal(("7.abc", "log.txt", "text/plain"), ((string)upload["token"], (string)upload["filename"], (string)upload["content_type"]));
        Assert.Equal(("POST", "/issues/42/relations.json"), (requests[3].Method, requests[3].PathAndQuery));
        Assert.Equal((40, "relates"), ((int)JObject.Parse(requests[3].Body)["relation"]["issue_to_id"], (string)JObject.Parse(requests[3].Body)["relation"]["relation_type"]));
    }
}
