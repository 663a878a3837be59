extern alias P084;

using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>Where the semantic server is, and the user's consumption of it.</summary>
    public class SemanticServerAccessTests
    {
        [Fact]
        public async Task GetServerUrl_TakesTheConfiguredEnvironmentElseThePlatformsProxyElseProduction()
        {
            var platform = new Mock<IAccessProviderService>();
            platform.SetupSequence(p => p.GetServicesBaseUrlAsync(true)).ReturnsAsync("https://cloud.example/org/tenant").ReturnsAsync("");

            var configured = new SemanticServerLocatorService(platform.Object, new DefaultConfigService());
            var byPlatform = new SemanticServerLocatorService(platform.Object, ActivitiesConfigService.Instance);

            Assert.True(configured.UsesConfigService);
            Assert.Equal(HttpClientUtils.GetProxyUrl(new DefaultConfigService().Get().Settings.Environment), await configured.GetServerURLAsync());
            Assert.Equal("https://cloud.example/org/tenant/semanticproxy_/api/", await byPlatform.GetServerURLAsync());
            Assert.Equal(HttpClientUtils.GetProxyUrl(EnvironmentVersion.Production), await byPlatform.GetServerURLAsync());
        }

        [Fact]
        public async Task Consumption_IsReadAndRecordedOnTheServerAndAFailureGivesNoStatistics()
        {
            var server = new SemanticServer(body => new { HasUnitsLeft = true, TrialUsage = 3, TrialAllocation = 10 });
            var service = new UserConsumptionService(server, new TelemetryServiceNoImpl());

            var stats = await service.GetStatsAsync(CancellationToken.None);
            await service.ConsumeAsync(CancellationToken.None);

            Assert.Equal((true, 3L, 10L), (stats.HasUnitsLeft, stats.TrialUsage, stats.TrialAllocation));
            Assert.Equal(new[] { "GET consumption", "POST consumption" }, server.Endpoints);
            var failing = new UserConsumptionService(new SemanticServer(body => HttpStatusCode.ServiceUnavailable), new TelemetryServiceNoImpl());
            Assert.Null(await failing.GetStatsAsync(CancellationToken.None));
            await failing.ConsumeAsync(CancellationToken.None);
        }
    }
}
