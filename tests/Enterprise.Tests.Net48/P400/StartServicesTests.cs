extern alias P084;

using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P316;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The services that the start resolves from the registries it registers; a document understanding server's projects and extractors.</summary>
    public class StartServicesTests
    {
        [Fact]
        public void The_start_resolves_and_initializes_the_operation_mode_and_the_services_it_sets_up_from_its_two_registries()
        {
            ServiceResolver.Register(P084::UiPath.Semantic.Activities.Configuration.ServiceRegistry.Register);
            ServiceResolver.Register(UiPath.ClipboardAI.Configuration.ServiceRegistry.Register);
            var resolver = ServiceResolver.Instance;
            var commandLine = new CommandLineManager();
            Assert.True(commandLine.Parse(new[] { "--mode", "integrated" }));

            var operationMode = resolver.Get<IOperationModeService>();
            ((IServiceInitializer)operationMode).Initialize(new ServiceInitializerContext { CommandLine = commandLine });
            resolver.Get<ISynchronizationContextService>().Initialize();
            resolver.Get<IProjectService>().Initialize("projects");

            // The services that the start's later steps resolve see the mode it initialized.
            Assert.True(resolver.Get<IOperationModeService>().IsIntegrated);
        }

        [Fact]
        public async Task A_servers_projects_and_a_projects_extractors_are_listed_with_the_key_sent_and_a_refusal_throws()
        {
            using var server = new FakeServer(r => r.Path.EndsWith("/projects")
                ? FakeServer.Json(200, "{\"projects\":[{\"id\":\"p1\",\"name\":\"Invoices\"},{\"id\":\"p2\",\"name\":\"Receipts\"}]}")
                : r.Path.EndsWith("/p1/extractors") ? FakeServer.Json(200, "{\"extractors\":[{\"id\":\"e1\",\"name\":\"Invoice extractor\"}]}") : FakeServer.Json(404, "{}"));
            var discovery = new DocumentUnderstandingDiscoveryService(new HttpClient());
            var model = new DUModel { Url = server.Url, ApiKey = "key" };

            var projects = await discovery.GetProjectsAsync(model, CancellationToken.None);
            var extractors = await discovery.GetExtractorsAsync(model with { ProjectId = "p1" }, CancellationToken.None);

            Assert.Equal(new[] { "p1", "p2" }, projects.Select(p => p.Key));
            Assert.Equal("Receipts", projects.Last().Value);
            Assert.Equal("e1", extractors.Single().Key);
            Assert.Equal("key", server.Requests.First().Headers["X-UIPATH-License"]);
            await Assert.ThrowsAsync<HttpRequestException>(() => discovery.GetExtractorsAsync(model with { ProjectId = "p2" }, CancellationToken.None));
        }
    }
}
