using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Impl;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using Xunit;

namespace Enterprise.Tests.P351
{
    public class QtestApiTests
    {
        private sealed class Server : HttpMessageHandler, IHttpClientFactory
        {
            public readonly List<(HttpRequestMessage Request, string Body)> Requests = new();
            public Func<HttpRequestMessage, string, (HttpStatusCode, string)> Answer = (_, _) => (HttpStatusCode.OK, "{}");

            public HttpClient CreateClient(string name) => new HttpClient(this, false);

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
                lock (Requests)
                    Requests.Add((request, body));
                var (status, content) = Answer(request, body);
                return new HttpResponseMessage(status) { Content = new StringContent(content ?? "", Encoding.UTF8, "application/json"), RequestMessage = request };
            }
        }

        private sealed class Protection : IDataProtectionService
        {
            public int Calls;
            public Task<string> ProtectAsync(string plainText) => Task.FromResult("p:" + plainText);
            public Task<string> UnprotectAsync(string protectedString) { Calls++; return Task.FromResult(protectedString.Substring(2)); }
            public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) => throw new NotSupportedException();
        }

        private static QtestConfiguration Config(string accessToken = null, string refreshToken = null) => new QtestConfiguration
        {
            ServerUrl = "http://qtest.local", Username = "bob", EncryptedPassword = "p:secret", AccessToken = accessToken, RefreshToken = refreshToken
        };

        private static Dictionary<string, string> Form(string body) =>
            body.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));

        [Fact]
        public async Task SignIn_posts_the_password_grant_with_the_user_in_basic_auth_and_keeps_the_tokens()
        {
            var server = new Server { Answer = (_, _) => (HttpStatusCode.OK, "{\"access_token\":\"A1\",\"refresh_token\":\"R1\"}") };
            var protection = new Protection();
            var auth = new QtestAuthHandler(server, protection);
            auth.SetClientConfiguration(Config());

            var token = await auth.GetToken();
            var again = await auth.GetToken();
            var refresh = await auth.GetRefreshToken();

            var (request, body) = Assert.Single(server.Requests);
            Assert.Equal("http://qtest.local/oauth/token", request.RequestUri.ToString());
            Assert.Equal("Basic Ym9iOg==", request.Headers.Authorization.ToString());
            Assert.Equal(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = "bob", ["password"] = "secret" }, Form(body));
            Assert.Equal("A1", token.SecureStringToString());
            Assert.Equal("A1", again.SecureStringToString());
            Assert.Equal("R1", refresh.SecureStringToString());
            Assert.Equal(1, protection.Calls);
        }

        [Fact]
        public async Task A_failed_refresh_clears_the_tokens_and_falls_back_to_sign_in()
        {
            var server = new Server();
            server.Answer = (_, body) => Form(body)["grant_type"] == "refresh"
                ? (HttpStatusCode.BadRequest, "{}")
                : (HttpStatusCode.OK, "{\"access_token\":\"A2\",\"refresh_token\":\"R2\"}");
            var auth = new QtestAuthHandler(server, new Protection());
            auth.SetClientConfiguration(Config(refreshToken: "R0"));

            var token = await auth.GetToken();

            Assert.Equal(new[] { "refresh", "password" }, server.Requests.Select(r => Form(r.Body)["grant_type"]));
            Assert.Equal("R0", Form(server.Requests[0].Body)["refresh_token"]);
            Assert.Equal("A2", token.SecureStringToString());
        }

        [Fact]
        public async Task Rejected_credentials_give_an_empty_token()
        {
            var server = new Server { Answer = (_, _) => (HttpStatusCode.Unauthorized, "") };
            var auth = new QtestAuthHandler(server, new Protection());
            auth.SetClientConfiguration(Config());

            Assert.Equal(0, (await auth.SignIn()).Length);
        }

        private static (IQtestApiClient Client, Server Server) Client(Func<HttpRequestMessage, string, (HttpStatusCode, string)> answer)
        {
            var server = new Server { Answer = answer };
            var factory = new QtestApiClientFactory(new QtestApiClient(new QtestAuthHandler(server, new Protection()), server));
            return (factory.CreateClient(Config(accessToken: "T")), server);
        }

        [Fact]
        public async Task Calls_go_to_the_v3_routes_with_the_bearer_token_and_the_services_json()
        {
            var (client, server) = Client((request, _) => request.Method == HttpMethod.Get
                ? (HttpStatusCode.OK, "{\"id\":7,\"name\":\"P\"}")
                : (HttpStatusCode.OK, "{\"id\":9,\"properties\":[{\"field_id\":3,\"field_value\":\"x\"}]}"));

            var project = await client.GetProject(7);
            var updated = await client.UpdateTestCase(7, new TestCaseDto { Id = 9, Properties = new List<PropertyDto> { new PropertyDto { FieldId = 3, FieldValue = "x" } } });
            await client.CreateTestLog(7, 5, new TestLogDto { ExeStartDate = new DateTime(2024, 1, 2, 3, 4, 5, 100, DateTimeKind.Utc), Status = new StatusDto { Id = QtestApiConstants.StatusPassed } });

            Assert.Equal("P", project.Name);
            Assert.Equal("x", Assert.Single(updated.Properties).FieldValue);
            Assert.All(server.Requests, r => Assert.Equal("Bearer T", r.Request.Headers.Authorization.ToString()));
            Assert.Equal(new[] { "GET /api/v3/projects/7", "PUT /api/v3/projects/7/test-cases/9", "POST /api/v3/projects/7/test-runs/5/test-logs" },
                server.Requests.Select(r => $"{r.Request.Method} {r.Request.RequestUri.PathAndQuery}"));
            var putBody = JObject.Parse(server.Requests[1].Body);
            Assert.Equal(new[] { "id", "properties" }, putBody.Properties().Select(p => p.Name));
            Assert.Contains("\"exe_start_date\":\"2024-01-02T03:04:05.100Z\"", server.Requests[2].Body);
            Assert.Contains("\"status\":{\"id\":601}", server.Requests[2].Body);
        }

        [Fact]
        public async Task Listings_are_read_page_by_page_until_an_empty_page()
        {
            var (client, server) = Client((request, _) =>
            {
                var query = request.RequestUri.Query;
                if (request.RequestUri.AbsolutePath.EndsWith("test-runs"))
                    return (HttpStatusCode.OK, query.Contains("page=1&") ? "{\"items\":[{\"id\":1},{\"id\":2}]}" : "{\"items\":[]}");
                return (HttpStatusCode.OK, query.Contains("page=3&") ? "[]" : "[{\"id\":" + query[query.IndexOf("page=") + 5] + "}]");
            });

            var cases = await client.GetTestCases(7);
            var runs = await client.GetTestRuns(7, 4, QtestApiConstants.ParentTypeTestSuite);

            Assert.Equal(new[] { 1, 2 }, cases.Select(c => c.Id));
            Assert.Equal(new[] { 1, 2 }, runs.Select(r => r.Id));
            Assert.Equal("/api/v3/projects/7/test-cases?page=1&pageSize=999", server.Requests[0].Request.RequestUri.PathAndQuery);
            Assert.Equal("/api/v3/projects/7/test-runs?parentId=4&parentType=test-suite&page=2&pageSize=999", server.Requests.Last().Request.RequestUri.PathAndQuery);
            Assert.Equal(5, server.Requests.Count);
        }

        [Fact]
        public async Task Type_allowed_values_come_from_the_field_labelled_Type()
        {
            var (client, server) = Client((request, _) => request.RequestUri.AbsolutePath.EndsWith("/fields")
                ? (HttpStatusCode.OK, "[{\"id\":1,\"label\":\"Summary\"},{\"id\":2,\"label\":\"Type\"}]")
                : (HttpStatusCode.OK, "[{\"value\":10,\"label\":\"Bug\"}]"));

            var values = await client.GetTypeAllowedValuesAsync(7, QtestApiConstants.FieldObjectTypeDefects);

            Assert.Equal("Bug", Assert.Single(values).Label);
            Assert.Equal("/api/v3/projects/7/settings/defects/fields/2/allowed-values", server.Requests.Last().Request.RequestUri.PathAndQuery);
        }

        [Fact]
        public async Task Attachments_are_sent_as_raw_bytes_named_by_the_file_name_header()
        {
            var (client, server) = Client((_, _) => (HttpStatusCode.OK, "{\"id\":3,\"name\":\"a.png\"}"));

            var attachment = await client.AddAttachmentAsync(7, "test-logs", 5, "a.png", new byte[] { 1, 2 }, null);

            var request = Assert.Single(server.Requests).Request;
            Assert.Equal("/api/v3/projects/7/test-logs/5/blob-handles", request.RequestUri.PathAndQuery);
            Assert.Equal("a.png", request.Content.Headers.GetValues("File-Name").Single());
            Assert.Equal("application/octet-stream", request.Content.Headers.ContentType.MediaType);
            Assert.Equal(3, attachment.Id);
        }

        [Fact]
        public async Task A_failed_status_throws_with_the_status_and_body()
        {
            var (client, _) = Client((_, _) => (HttpStatusCode.NotFound, "missing"));

            var error = await Assert.ThrowsAsync<HttpClientApiException>(() => client.GetRequirement(7, 1));

            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Equal("missing", error.ResponseContent);
        }
    }
}
