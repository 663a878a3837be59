using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P316;
using UiPath.RestAPI;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Orchestrator.Entities.Services;
using Xunit;

namespace Enterprise.Tests.P070
{
    public class EntitiesServiceTests
    {
        private const string EntitiesJson = "{\"Entities\":[{\"Id\":\"8a3f5a34-7a3b-4c47-9d1e-1b9a2a8f5c11\",\"Name\":\"Invoice\",\"DisplayName\":\"Invoice\",\"RecordCount\":3,\"Fields\":[{\"Name\":\"Amount\",\"SqlType\":{\"Name\":\"DECIMAL\"}}]}]}";

        [Fact]
        public async Task A_refresh_reads_the_store_entities_with_the_token_and_raises_the_new_context()
        {
            using (var server = new FakeServer(r => FakeServer.Json(200, EntitiesJson)))
            {
                var profile = new Profile();
                profile.Flags.Add("EnableEntities");
                var service = new EntitiesService(null, profile, new RestApi());
                IEntitiesContext raised = null;
                service.ContextChanged += (s, c) => raised = c;

                await service.RefreshAsync(Settings.For(server.Url + "org/tenant"));

                var request = server.Requests.Single();
                Assert.Equal("/org/tenant/dataservice_/api/Entity/all", request.Path);
                Assert.Equal("Bearer token-1", request.Headers["Authorization"]);
                Assert.True(service.SupportsEntities);
                Assert.Same(raised, await service.GetContextAsync());
                Assert.Equal("Invoice", raised.Entities.Single().Name);
                Assert.Equal(server.Url + "org/tenant/dataservice_/entities", raised.StoreUrl);
                Assert.Equal(EntitiesJson, ((EntitiesContext)raised).EntitiesJson);
            }
        }

        [Fact]
        public async Task A_refresh_of_its_own_takes_the_settings_from_the_connection_update()
        {
            using (var server = new FakeServer(r => FakeServer.Json(200, EntitiesJson)))
            {
                var profile = new Profile();
                profile.Flags.Add("EnableEntities");
                var settingsService = new ConnectionSettingsService { Settings = Settings.For(server.Url + "org/tenant") };
                var updater = new ConnectionSettingsUpdater(new CloudServicesRepository(), settingsService, null, null);
                var service = new EntitiesService(updater, profile, new RestApi());

                await service.RefreshAsync();

                Assert.Equal("/org/tenant/dataservice_/api/Entity/all", server.Requests.Single().Path);
                Assert.True(service.SupportsEntities);
            }
        }

        [Fact]
        public async Task Without_the_feature_flag_nothing_is_read_and_a_failed_read_clears_the_context()
        {
            using (var server = new FakeServer(r => FakeServer.Json(500, "<html>error</html>")))
            {
                var profile = new Profile();
                var service = new EntitiesService(null, profile, new RestApi());
                var raisedCount = 0;
                service.ContextChanged += (s, c) => raisedCount++;

                await service.RefreshAsync(Settings.For(server.Url + "org/tenant"));
                Assert.Empty(server.Requests);
                Assert.Equal(0, raisedCount);

                profile.Flags.Add("EnableEntities");
                await service.RefreshAsync(Settings.For(server.Url + "org/tenant"));
                Assert.Single(server.Requests);
                Assert.Equal(1, raisedCount);
                Assert.False(service.SupportsEntities);
                Assert.Null(await service.GetContextAsync());
            }
        }
    }
}
