using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Enterprise.Tests.P316;
using UiPath.RestAPI;
using UiPath.Studio.Orchestrator.Common.Models;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Services;
using Xunit;

namespace Enterprise.Tests.P070
{
    public class FoldersServiceTests
    {
        private static (int, byte[])? Answer(Received request)
        {
            switch (request.Path)
            {
                case "/org/tenant/odata/Folders":
                    return FakeServer.Json(200, "{\"value\":[{\"Id\":1,\"DisplayName\":\"Parent\",\"FullyQualifiedName\":\"Parent\",\"IsSelectable\":false},{\"Id\":2,\"DisplayName\":\"Shared\",\"FullyQualifiedName\":\"Parent/Shared\"},{\"Id\":3,\"DisplayName\":\"Finance\",\"FullyQualifiedName\":\"Parent/Finance\"}]}");
                case "/org/tenant/odata/Assets":
                    return FakeServer.Json(200, "{\"value\":[{\"Name\":\"Asset of " + request.Headers["X-UIPATH-OrganizationUnitId"] + "\"}]}");
                case "/org/tenant/odata/QueueDefinitions":
                    return FakeServer.Json(200, "{\"value\":[{\"Name\":\"Orders\",\"Description\":\"Incoming\"}]}");
                case "/org/tenant/odata/Releases":
                    return FakeServer.Json(200, "{\"value\":[{\"Name\":\"Billing\",\"ProcessKey\":\"Billing.Package\",\"ProcessVersion\":\"1.0.2\"}]}");
                default:
                    return FakeServer.Json(404, "{}");
            }
        }

        [Fact]
        public async Task A_refresh_reads_the_folders_and_the_resources_of_the_first_selectable_folder_then_keeps_it()
        {
            using (var server = new FakeServer(Answer))
            {
                var service = new FoldersService(new RestApi());
                IFoldersContext raised = null;
                service.ContextChanged += (s, c) => raised = c;
                var settings = Settings.For(server.Url + "org/tenant");

                await service.RefreshAsync(settings);

                Assert.Same(service.Context, raised);
                Assert.Equal(3, raised.Items.Count());
                Assert.Equal(2, raised.CurrentItem.Id);
                Assert.Equal("Asset of 2", raised.CurrentItem.Assets.Single().Name);
                Assert.Equal("Incoming", raised.CurrentItem.Queues.Single().Description);
                Assert.Equal("Billing.Package", raised.CurrentItem.Processes.Single().ProcessKey);
                Assert.Equal(new[] { "Parent/Shared" }, raised.CurrentItem.Assets.Concat<IResource>(raised.CurrentItem.Queues).Concat(raised.CurrentItem.Processes).Select(r => r.FolderPath).Distinct());
                Assert.Same(settings, raised.ConnectionSettings);
                Assert.All(server.Requests, r => Assert.Equal("Bearer token-1", r.Headers["Authorization"]));

                await service.RefreshAsync(settings, 3);
                Assert.Equal("Asset of 3", service.Context.CurrentItem.Assets.Single().Name);

                await service.RefreshAsync(settings);
                Assert.Equal(3, service.Context.CurrentItem.Id);

                await service.RefreshAsync(settings, 1);
                Assert.Equal(2, service.Context.CurrentItem.Id);
            }
        }

        [Fact]
        public async Task Settings_without_a_server_clear_the_context_and_a_failed_read_throws()
        {
            using (var server = new FakeServer(r => FakeServer.Json(401, "{\"message\":\"expired\"}")))
            {
                var service = new FoldersService(new RestApi());
                var raisedCount = 0;
                service.ContextChanged += (s, c) => raisedCount++;

                await service.RefreshAsync(Settings.For(null));
                Assert.Null(service.Context);
                Assert.Equal(1, raisedCount);

                var error = await Assert.ThrowsAsync<HttpRequestException>(() => service.RefreshAsync(Settings.For(server.Url + "org/tenant")));
                Assert.Contains("401", error.Message);
                Assert.Equal(1, raisedCount);
            }
        }
    }
}
