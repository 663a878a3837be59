extern alias P084;

using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P316;
using Moq;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The services that the start resolves from the registries it registers; the config with a site's override; a document understanding server's projects and extractors.</summary>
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
        public async Task A_sites_override_is_merged_over_the_config_file_and_is_applied_where_there_is_no_file()
        {
            var file = "{ 'settings': { 'enableDebugMode': true } }";
            var files = new Mock<IFileSystemService>();
            files.Setup(f => f.TryReadAllText(It.IsAny<string>(), out file)).Returns(true);

            var merged = await new ApplicationConfigProvider(null, new ConfigService(null, files.Object, new AppFolder())).GetConfiguration("telsaren.com");
            var withoutFile = await new ApplicationConfigProvider(null, new ConfigService(null, Mock.Of<IFileSystemService>(), new AppFolder())).GetConfiguration("telsaren.com");

            Assert.True(merged.Settings.EnableDebugMode);
            Assert.False(merged.DOMExtractor.EnableDOMRelationsAnchors);
            Assert.False(withoutFile.DOMExtractor.EnableDOMRelationsAnchors);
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

        private sealed class AppFolder : IAppLocationProvider
        {
            public string AppLocation => "/tmp";
        }
    }
}
