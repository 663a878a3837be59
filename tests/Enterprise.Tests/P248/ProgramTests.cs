using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Data.SQLite;
using System.Threading.Tasks;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P126;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using UiPath.Orchestrator;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using Xunit;

namespace Enterprise.Tests.P248
{
    /// <summary>
    /// The orchestrator web program as its start builds it (its config file, modules, controllers,
    /// filters and routes), on a test server, over a database of the test; one per test run, since the framework's container and
    /// the schedulers' names are the process's (the tests that start it, or build schedulers of
    /// those names, are of one collection).
    /// </summary>
    [CollectionDefinition(Collection)]
    public static class ProgramHost
    {
        public const string Collection = "Orchestrator program";

        // The program's database: an in-memory SQLite one with the orchestrator's tables, open for
        // the run, which the program's data module opens through the context's SQLite form.
        private const string Database = "FullUri=file:p248?mode=memory&cache=shared;BinaryGUID=False";
        private static readonly SQLiteConnection Connection = new(Database);

        private static readonly Lazy<Task<WebApplication>> App = new(async () =>
        {
            Connection.Open();
            using (var db = new SqliteOrchestratorContext(Database))
            {
                OrchestratorDataAccessTests.CreateTables(db);
            }

            var builder = Program.CreateBuilder(new[] { "--applicationName", "UiPath.Orchestrator" });
            builder.Configuration["connectionStrings:Default"] = Database;
            IocManager.Instance.IocContainer.Register(Component.For<UiPathDbContext>().ImplementedBy<SqliteOrchestratorContext>().LifestyleTransient());
            builder.WebHost.UseTestServer();
            var app = Program.Build(builder);
            await app.StartAsync();
            return app;
        });

        public static Task<WebApplication> AppAsync() => App.Value;

        public static async Task<HttpClient> ClientAsync() => (await App.Value).GetTestClient();
    }

    [Collection(ProgramHost.Collection)]
    public class ProgramTests
    {
        [Fact]
        public async Task The_program_serves_its_pages_API_and_OData_endpoints()
        {
            var client = await ProgramHost.ClientAsync();

            var token = await client.GetAsync("/AntiForgery/Token");
            Assert.Equal(HttpStatusCode.NoContent, token.StatusCode);
            Assert.Contains(token.Headers.GetValues("Set-Cookie"), c => c.StartsWith("XSRF-TOKEN=") && c.EndsWith("; path=/"));

            // Endpoints that need a user answer 401 without one: an API action, an OData entity set, an
            // OData bound function (routed before the entity set's actions) and the hypervisor's action.
            foreach (var path in new[] { "/api/UserProvision/GetTenants", "/odata/MLSkills", "/odata/MLSkillVersions/Default.GetMLSkillVersions(mlSkillId='s1')" })
            {
                Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync(path)).StatusCode);
            }

            Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsync("/odata/RequestHypervisorMaintenance", JsonContent.Create(new { request = new { } }))).StatusCode);
        }
    }
}
