using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Orchestrator.TypeCache.Models;
using UiPath.Studio.Orchestrator.TypeCache.Services;
using Xunit;

namespace Enterprise.Tests.P070
{
    public class TypeCacheClientServiceTests
    {
        [Fact]
        public async Task A_search_asks_the_catalog_of_the_tenant_and_makes_the_icon_addresses_absolute()
        {
            var results = new ActivitiesSearchResultsDto
            {
                ActivitiesCollection = new ActivitiesSearchResultDto { Activities = new List<ActivityDto> { new ActivityDto { SvgIconUrl = "icons/a.svg" }, new ActivityDto() } },
                TriggersCollection = new TriggersSearchResultDto { Triggers = new List<ActivityDto> { new ActivityDto { SvgIconUrl = "icons/t.svg" } } }
            };
            var client = new CloudApiClient { Answer = results };
            var service = new TypeCacheClientService(client, new ConnectionSettingsService { Settings = Settings.For("https://cloud.test/org/tenant") });

            Assert.Same(results, await service.GetActivitiesAsync(new CloudSearchOptions { SearchedText = "read & write", Skip = 250 }));

            var request = client.Requests.Single();
            Assert.Equal("https://cloud.test/org/studio_/typecache/api/Studio/Activities/Search/?keyword=read%20%26%20write&triggerTypes=Integrated&triggerTypes=System&useLucene=true&useSvgUrl=true&skip=250&limit=250", request.Uri.AbsoluteUri);
            Assert.Equal("tenant-id", request.Headers["X-UIPATH-TenantId"]);
            Assert.Equal("https://cloud.test/org/studio_/typecache/icons/a.svg", results.ActivitiesCollection.Activities[0].SvgIconUrl);
            Assert.Null(results.ActivitiesCollection.Activities[1].SvgIconUrl);
            Assert.Equal("https://cloud.test/org/studio_/typecache/icons/t.svg", results.TriggersCollection.Triggers[0].SvgIconUrl);
        }

        [Fact]
        public async Task Package_activities_and_triggers_come_as_one_list_and_nothing_is_asked_without_a_connection()
        {
            var client = new CloudApiClient { Answer = new PackageActivitiesDto { Activities = new List<ActivityDto> { new ActivityDto() }, Triggers = new List<ActivityDto> { new ActivityDto { SvgIconUrl = "t.svg" } } } };
            var settingsService = new ConnectionSettingsService { Settings = Settings.For("https://cloud.test/org/tenant") };
            var service = new TypeCacheClientService(client, settingsService);

            var activities = await service.GetPackageActivitiesAsync(7);
            Assert.Equal(2, activities.Length);
            Assert.Equal("https://cloud.test/org/studio_/typecache/api/Studio/Activities/Package/7?useSvgUrl=true", client.Requests.Single().Uri.AbsoluteUri);

            settingsService.Settings = Settings.For(null);
            Assert.Empty(await service.GetActivitiesPackagesAsync());
            Assert.Empty(await service.GetPackageActivitiesAsync(7));
            Assert.Null(await service.GetActivitiesAsync(new CloudSearchOptions()));
            Assert.Single(client.Requests);
        }

        [Fact]
        public void Activity_packages_win_over_trigger_packages_with_the_same_id()
        {
            var activityPackage = new ActivitiesPackageDto { Id = 1 };
            var results = new ActivitiesSearchResultsDto
            {
                ActivitiesCollection = new ActivitiesSearchResultDto { Packages = new List<ActivitiesPackageDto> { activityPackage } },
                TriggersCollection = new TriggersSearchResultDto { Packages = new List<ActivitiesPackageDto> { new ActivitiesPackageDto { Id = 1 }, new ActivitiesPackageDto { Id = 2 } } }
            };

            var packages = results.GetPackagesDictionary();

            Assert.Equal(new[] { 1, 2 }, packages.Keys.OrderBy(k => k));
            Assert.Same(activityPackage, packages[1]);
        }
    }
}
