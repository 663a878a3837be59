using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using UiPath.Studio.TMHApi.Authentication;
using UiPath.Studio.TMHApi.Utils;
using UiPath.Studio.TMHApi.V1;
using Xunit;

namespace Enterprise.Tests.P223
{
    /// <summary>
    /// The v1 client against a local stand-in of the test manager: each request is recorded with
    /// its body, and the answer comes from the test.
    /// </summary>
    public sealed class TestManagerApiClientTests : IDisposable
    {
        private readonly HttpListener _listener;
        private readonly ConcurrentQueue<(string Method, string Url, string Cookie, string Body)> _requests = new();
        private Func<string, (int Status, string Json)> _answer = _ => (200, "{}");
        private readonly TestManagerRequestHandler _handler;
        private readonly TestManagerApiClient _client;

        public TestManagerApiClientTests()
        {
            _listener = LoopbackPort.Http(out var address);
            _ = Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch { return; }
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    _requests.Enqueue((context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Request.Headers["Cookie"], body));
                    var (status, json) = _answer(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    var bytes = Encoding.UTF8.GetBytes(json ?? string.Empty);
                    await context.Response.OutputStream.WriteAsync(bytes);
                    context.Response.Close();
                }
            });
            _handler = new TestManagerRequestHandler(new RestClient()) { BaseUri = new Uri(address) };
            _client = new TestManagerApiClient(_handler);
        }

        public void Dispose() => _listener.Close();

        [Fact]
        public async Task GetProjects_SendsPagedSearchWithCookie_AndMapsPrefixToKey()
        {
            _handler.AuthenticationMethod = new CookieAuthentication(new HttpCookie { Name = ".AspNetCore.TMH.AUTH.COOKIE", Value = "s1" });
            _answer = _ => (200, "{\"data\":[{\"Id\":\"p1\",\"Name\":\"Demo\",\"project_prefix\":\"DM\"}],\"Paging\":{\"Total\":7,\"Page\":2}}");

            var projects = await _client.GetProjects("de", 2, 50);

            var request = Assert.Single(_requests);
            Assert.Equal("GET", request.Method);
            Assert.Equal("/api/Project/search?Page=2&PageSize=50&search_token=de", request.Url);
            Assert.Contains(".AspNetCore.TMH.AUTH.COOKIE=s1", request.Cookie);
            var project = Assert.Single(projects.Projects);
            Assert.Equal(("p1", "DM", "Demo"), (project.Id, project.Key, project.Name));
            Assert.Equal((2, 7), (projects.Page, projects.Total));
        }

        [Fact]
        public async Task SearchTestcase_FillsProjectIntoPath_AndMapsObjkey()
        {
            _answer = _ => (200, "{\"data\":[{\"Id\":\"t1\",\"Objkey\":\"DM-4\",\"Name\":\"Login\"}],\"Paging\":{\"Total\":1,\"Page\":1}}");

            var testcases = await _client.SearchTestcase("p1", "log", 1, 10);

            Assert.Equal("/api/TestCase/project/p1/search?Page=1&PageSize=10&search_token=log", Assert.Single(_requests).Url);
            var testcase = Assert.Single(testcases.Testcases);
            Assert.Equal(("t1", "DM-4", "Login"), (testcase.Id, testcase.Key, testcase.Name));
        }

        [Fact]
        public async Task SearchTestcase_WithoutData_Throws()
        {
            _answer = _ => (200, "{\"Paging\":{\"Total\":0,\"Page\":1}}");

            await Assert.ThrowsAsync<ArgumentNullException>(() => _client.SearchTestcase("p1", "x", 1, 10));
        }

        [Fact]
        public async Task CreateTestCase_PostsSnakeCaseBody_AndReturnsCreatedCase()
        {
            _answer = _ => (200, "{\"Id\":\"t9\",\"Objkey\":\"DM-9\",\"Name\":\"New\"}");

            var testcase = await _client.CreateTestCase("p1", "", "New", "", "auto-1");

            var request = Assert.Single(_requests);
            Assert.Equal(("POST", "/api/TestCase"), (request.Method, request.Url));
            var body = JObject.Parse(request.Body);
            Assert.Equal("p1", (string)body["project_id"]);
            Assert.Equal("auto-1", (string)body["automation_id"]);
            Assert.True(Guid.TryParse((string)body["correlation_id"], out _));
            Assert.Equal(("t9", "DM-9"), (testcase.Id, testcase.Key));
        }

        [Fact]
        public async Task SetAutomationId_PutsLink_WithFreshCorrelationIdEachCall()
        {
            await _client.SetAutomationId("t9", "auto-1", "Case", "Proj");
            await _client.SetAutomationId("t9", "auto-1", "Case", "Proj");

            var requests = _requests.ToArray();
            Assert.All(requests, r => Assert.Equal(("PUT", "/api/TestCase/setautomationid"), (r.Method, r.Url)));
            var first = JObject.Parse(requests[0].Body);
            Assert.Equal(("t9", "auto-1", "Case", "Proj"),
                ((string)first["test_case_id"], (string)first["automation_id"], (string)first["automation_test_case_name"], (string)first["automation_project_name"]));
            Assert.NotEqual((string)first["correlation_id"], (string)JObject.Parse(requests[1].Body)["correlation_id"]);
        }

        [Fact]
        public async Task EnsureAuthentication_IsTrueWhenUserDataComesBack_AndServerInfoIsRead()
        {
            _answer = path => path.EndsWith("serverinfo") ? (200, "{\"Version\":\"21.4\"}") : (200, "{\"FirstName\":\"Jane\",\"LastName\":\"Doe\"}");

            Assert.True(await _client.EnsureAuthentication());
            Assert.Equal("Doe", (await _client.GetUserData()).LastName);
            Assert.Equal("21.4", (await _client.GetServerInfo()).Version);
            Assert.Contains(_requests, r => r.Url == "/api/UserManagement/GetUserData");
        }

        [Fact]
        public async Task FailedStatus_Throws()
        {
            _answer = _ => (401, "");

            await Assert.ThrowsAsync<HttpRequestException>(() => _client.GetUserData());
        }
    }
}
