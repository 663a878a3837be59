using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.Rest;
using UiPath.Orchestrator.AiFabric;
using UiPath.Orchestrator.AiFabric.Configuration;
using UiPath.Orchestrator.Resources.Server;
using Xunit;

namespace Enterprise.Tests.P446
{
    /// <summary>
    /// The HTTP client under the skills client: public cloud addresses go through the platform
    /// client for the session's account and tenant, and failed answers become the client's errors.
    /// </summary>
    public class AiFabricHttpClientTests
    {
        private static IMLSkills Skills(FakeAiService service, string skillsPath) => new AiFabricClient(
            new AiFabricConfig { OrganizationUri = new Uri(service.Address), MLSkillUrl = new Uri(service.Address + skillsPath) },
            Session.Service(), NullLogger.Instance).MLSkillsAPIs;

        [Fact]
        public async Task A_public_cloud_call_goes_to_the_accounts_tenant_service_route_as_the_session_user_with_trace_ids()
        {
            using var service = new FakeAiService(_ => (200, "{\"respCode\":200,\"data\":{\"totalCount\":0,\"dataList\":[]}}"));

            var page = await Skills(service, "ai-deployer/").GetMLSkillsUsingGETAsync("caller-account", "caller-tenant", "caller-user", name: "ocr");

            Assert.Equal(0, page.Data.TotalCount);
            var request = Assert.Single(service.Requests);
            Assert.Equal("/acme/Default/aifabric_/ai-deployer/v1/mlskills?includedLanguageGroups=ALL&name=ocr&pageNum=1&pageSize=10&sortBy=name&sortOrder=ASC", request.RawUrl);
            // The caller's account, tenant and user headers are dropped; the session's user is sent.
            Assert.Equal((null, null, Session.UserGuid.ToString()), (request.Headers["account-id"], request.Headers["tenant-id"], request.Headers["user-id"]));
            Assert.Matches("^[0-9a-f]{32}$", request.Headers["X-B3-TraceId"]);
            Assert.Matches("^[0-9a-f]{16}$", request.Headers["X-B3-SpanId"]);
        }

        [Fact]
        public async Task Refused_credentials_client_errors_and_server_errors_are_told_apart()
        {
            using var service = new FakeAiService(r => r.RawUrl.Split('/')[^1] switch
            {
                "refused" => (401, "{}"),
                "taken" => (409, "{\"respCode\":409,\"respMsg\":\"name taken\"}"),
                "missing" => (404, "{}"),
                _ => (503, "{\"message\":\"deployer down\"}"),
            });
            var skills = Skills(service, "x");

            var refused = await Assert.ThrowsAsync<AiFabricInternalException>(() => skills.GetMLSkillByIdUsingGETAsync("a", "refused", "t", "u"));
            var clientError = await Assert.ThrowsAsync<HttpOperationException>(() => skills.GetMLSkillByIdUsingGETAsync("a", "taken", "t", "u"));
            var serverError = await Assert.ThrowsAsync<HttpOperationException>(() => skills.GetMLSkillByIdUsingGETAsync("a", "down", "t", "u"));
            var missing = await skills.GetMLSkillByIdUsingGETAsync("a", "missing", "t", "u");

            Assert.Equal(string.Format(Resource.ResourceManager.GetString("AiFabric_FailedToConnect", CultureInfo.InvariantCulture), nameof(HttpStatusCode.Unauthorized)), refused.Message);
            Assert.Equal(("unexpected error: name taken", HttpStatusCode.Conflict), (clientError.Message, clientError.Response.StatusCode));
            Assert.Equal(("unexpected error: deployer down", HttpStatusCode.BadGateway), (serverError.Message, serverError.Response.StatusCode));
            Assert.Null(missing);
        }
    }
}
