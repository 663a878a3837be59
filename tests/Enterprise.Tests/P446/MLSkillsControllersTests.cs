using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.OData.ModelBuilder;
using UiPath.Orchestrator.AiFabric;
using UiPath.Orchestrator.AiFabric.Configuration;
using UiPath.Orchestrator.AiFabric.ODataControllers;
using UiPath.Orchestrator.AiFabric.Services;
using Xunit;

namespace Enterprise.Tests.P446
{
    /// <summary>
    /// The skills and skill versions OData endpoints, on the model that AllConfigurations adds and the
    /// program's routing convention, with the skills service and client as the program joins them; the
    /// service they call is a listener.
    /// </summary>
    public class MLSkillsControllersTests
    {
        private const string Skill = "{\"id\":\"s1\",\"name\":\"view_skill\",\"currentVersion\":2,\"status\":\"AVAILABLE\"}";

        private static async Task<(IHost Host, HttpClient Client)> StartAsync(AiFabricConfig config)
        {
            var modelBuilder = new ODataConventionModelBuilder();
            new AllConfigurations().Apply(modelBuilder, new ApiVersion(1, 0));
            var model = modelBuilder.GetEdmModel();
            var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddSingleton(config);
                    services.AddSingleton<IAiFabricService>(Session.Service());
                    services.AddSingleton<IAiFabricClient>(sp => new AiFabricClient(config, sp.GetRequiredService<IAiFabricService>(), NullLogger.Instance));
                    services.AddTransient<IMLSkillsService, MLSkillsService>();
                    services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, TestAuthenticationHandler>("Test", null);
                    services.AddAuthorization();
                    services.AddControllers().AddApplicationPart(typeof(MLSkillsController).Assembly)
                        .AddOData(o => o.AddRouteComponents("odata", model).Filter().OrderBy().Count().SetMaxTop(100)
                            .Conventions.Add(new UiPath.Orchestrator.Program.FunctionsFirstRoutingConvention()));
                })
                .Configure(app =>
                {
                    app.UseRouting();
                    app.UseAuthentication();
                    app.UseAuthorization();
                    app.UseEndpoints(endpoints => endpoints.MapControllers());
                })).StartAsync();
            var client = host.GetTestServer().CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Test", "OR.ML");
            return (host, client);
        }

        private static AiFabricConfig Config(FakeAiService service) => new AiFabricConfig
        {
            OrganizationUri = new Uri("https://platform.invalid/"),
            MLSkillUrl = new Uri(service.Address + "deployer"),
        };

        private static async Task<JsonElement> JsonAsync(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        [Fact]
        public async Task Skills_are_listed_with_the_name_filter_page_and_sort_of_the_query_for_the_sessions_tenant_and_user()
        {
            using var service = new FakeAiService(_ => (200, "{\"respCode\":200,\"data\":{\"pageNum\":3,\"pageSize\":5,\"totalCount\":11,\"dataList\":[" + Skill + "]}}"));
            var (host, client) = await StartAsync(Config(service));
            using (host)
            {
                var json = await JsonAsync(await client.GetAsync("/odata/MLSkills?$filter=contains(Name,'view')&$top=5&$skip=10&$orderby=Description desc&$count=true"));

                Assert.Equal(11, json.GetProperty("@odata.count").GetInt32());
                Assert.Equal("view_skill", Assert.Single(json.GetProperty("value").EnumerateArray()).GetProperty("Name").GetString());
                var request = Assert.Single(service.Requests);
                Assert.Equal("GET", request.HttpMethod);
                Assert.Equal("/deployer/v1/mlskills?includedLanguageGroups=ALL&name=view&pageNum=3&pageSize=5&sortBy=Description&sortOrder=DESC", request.RawUrl);
                // A self-hosted service is called as the host account, for the session's tenant key and user key.
                Assert.Equal(("host", "6f1e2d3c-tenant", Session.UserGuid.ToString()),
                    (request.Headers["account-id"], request.Headers["tenant-id"], request.Headers["user-id"]));
            }
        }

        [Fact]
        public async Task A_skill_list_answered_without_its_data_part_or_asked_for_no_items_is_an_empty_page()
        {
            using var service = new FakeAiService(_ => (200, "{\"respCode\":200}"));
            var (host, client) = await StartAsync(Config(service));
            using (host)
            {
                var noData = await JsonAsync(await client.GetAsync("/odata/MLSkills"));
                var noItems = await JsonAsync(await client.GetAsync("/odata/MLSkills?$top=0"));

                Assert.Empty(noData.GetProperty("value").EnumerateArray());
                Assert.Empty(noItems.GetProperty("value").EnumerateArray());
            }
        }

        [Fact]
        public async Task A_skill_is_read_by_its_key()
        {
            using var service = new FakeAiService(_ => (200, "{\"respCode\":200,\"data\":" + Skill + "}"));
            var (host, client) = await StartAsync(Config(service));
            using (host)
            {
                var json = await JsonAsync(await client.GetAsync("/odata/MLSkills('s1')"));

                Assert.Equal(("s1", 2), (json.GetProperty("Id").GetString(), json.GetProperty("CurrentVersion").GetInt32()));
                Assert.Equal("/deployer/v1/mlskills/s1", Assert.Single(service.Requests).RawUrl);
            }
        }

        [Fact]
        public async Task Skill_versions_are_listed_with_the_default_page_and_an_unknown_skill_gives_an_empty_page()
        {
            using var service = new FakeAiService(r => r.RawUrl.Contains("/s1/")
                ? (200, "{\"respCode\":200,\"data\":{\"dataList\":[{\"id\":\"v2\",\"version\":2,\"current\":true},{\"id\":\"v1\",\"version\":1,\"current\":false}]}}")
                : (404, "{\"respCode\":10601,\"respMsg\":\"not found\"}"));
            var (host, client) = await StartAsync(Config(service));
            using (host)
            {
                var json = await JsonAsync(await client.GetAsync("/odata/MLSkillVersions/Default.GetMLSkillVersions(mlSkillId='s1')"));
                var unknown = await JsonAsync(await client.GetAsync("/odata/MLSkillVersions/Default.GetMLSkillVersions(mlSkillId='nope')"));

                Assert.Equal(new[] { 2, 1 }, json.GetProperty("value").EnumerateArray().Select(v => v.GetProperty("Version").GetInt32()));
                Assert.Equal("/deployer/v1/mlskills/s1/versions?pageNum=1&pageSize=10&sortBy=Name&sortOrder=ASC", service.Requests.First().RawUrl);
                Assert.Empty(unknown.GetProperty("value").EnumerateArray());
            }
        }

        [Fact]
        public async Task The_endpoints_need_a_signed_in_caller_and_a_token_with_the_ML_scope()
        {
            using var service = new FakeAiService(_ => (200, "{\"respCode\":200,\"data\":{\"dataList\":[]}}"));
            var (host, client) = await StartAsync(Config(service));
            using (host)
            {
                client.DefaultRequestHeaders.Authorization = null;
                var anonymous = await client.GetAsync("/odata/MLSkills");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Test", "OR.Jobs OR.Users");
                var otherScopes = await client.GetAsync("/odata/MLSkills");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Test", "OR.Jobs OR.ML");
                var withScope = await client.GetAsync("/odata/MLSkills");

                Assert.Equal((HttpStatusCode.Unauthorized, HttpStatusCode.Forbidden, HttpStatusCode.OK),
                    (anonymous.StatusCode, otherScopes.StatusCode, withScope.StatusCode));
                Assert.Single(service.Requests);
            }
        }

        [Fact]
        public async Task The_in_memory_client_serves_its_sample_skill_by_name_and_versions_without_a_service()
        {
            var (host, client) = await StartAsync(new AiFabricConfig { UseMockAiFabricClient = true });
            using (host)
            {
                var skills = await JsonAsync(await client.GetAsync("/odata/MLSkills?$filter=contains(Name,'VIEW_SKILL')"));
                var none = await JsonAsync(await client.GetAsync("/odata/MLSkills?$filter=contains(Name,'view')"));
                var id = Assert.Single(skills.GetProperty("value").EnumerateArray()).GetProperty("Id").GetString();
                var versions = await JsonAsync(await client.GetAsync($"/odata/MLSkillVersions/Default.GetMLSkillVersions(mlSkillId='{id}')"));

                Assert.Empty(none.GetProperty("value").EnumerateArray());
                Assert.True(Assert.Single(versions.GetProperty("value").EnumerateArray()).GetProperty("Current").GetBoolean());
            }
        }
    }
}
