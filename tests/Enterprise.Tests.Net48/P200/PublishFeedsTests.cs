using System.Collections.Generic;
using System.Linq;
using UiPath.Models.NuGetFeed;
using UiPath.Project;
using UiPath.Studio.App.Desktop.Publish.Services;
using UiPath.Studio.App.Desktop.Publish.ViewModels;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Shared.Publish.Models;
using Xunit;

namespace Enterprise.Tests.P200
{
    public class PublishFeedsTests
    {
        private sealed class Recommendation : IFeedRecommendationService
        {
            public string Pick { get; set; }

            public FeedModel GetFeed(IEnumerable<FeedModel> feeds, PublishOutputType publishOutputType) => feeds.FirstOrDefault(f => f.Name == Pick);

            public PublishUriEntry GetPredefinedCustomFeedUri(PublishOutputType publishOutputType) => new PublishUriEntry("/feeds/local", null);

            public PublishUriEntry GetCustomFeedUri(PublishOutputType publishOutputType) => new PublishUriEntry("https://custom.example/v3", "key-1");
        }

        private static readonly FeedModel Tenant = new FeedModel { Name = "Tenant", FeedUrl = "https://server.example/tenant" };

        [Fact]
        public void A_library_gets_the_local_feed_after_the_predefined_ones_then_the_custom_feed_and_the_recommended_one_selected()
        {
            var feeds = new PublishFeedsViewModel(new Recommendation { Pick = "Custom" });

            feeds.Update(new[] { Tenant }, PublishOutputType.Library, allowLocalFeed: true, allowCustomFeed: true);

            Assert.Equal(new[] { "Tenant", "Local", "Custom" }, feeds.Feeds.Select(f => f.Name));
            Assert.Equal("/feeds/local", feeds.LocalFeed.FeedUrl);
            Assert.Equal(PublishTarget.Local, feeds.LocalFeed.PublishTarget);
            Assert.Equal(PackagePublishMethod.Local, feeds.LocalFeed.PublishMethod);
            Assert.Equal("key-1", feeds.CustomFeed.ApiKey);
            Assert.Equal(PublishTarget.Custom, feeds.CustomFeed.PublishTarget);
            Assert.True(feeds.IsCustomSelected);
            Assert.False(feeds.IsLocalSelected);
        }

        [Fact]
        public void A_process_gets_no_local_feed_and_an_update_starts_the_list_again()
        {
            var feeds = new PublishFeedsViewModel(new Recommendation { Pick = "Tenant" });
            feeds.Update(new[] { Tenant }, PublishOutputType.Library, allowLocalFeed: true, allowCustomFeed: true);

            feeds.Update(new[] { Tenant }, PublishOutputType.Process, allowLocalFeed: true, allowCustomFeed: false);

            Assert.Equal(new[] { "Tenant" }, feeds.Feeds.Select(f => f.Name));
            Assert.Same(Tenant, feeds.SelectedFeed);
            Assert.False(feeds.IsCustomSelected);

            feeds.Update(null, PublishOutputType.Process, allowLocalFeed: false, allowCustomFeed: true);
            Assert.Equal(new[] { "Custom" }, feeds.Feeds.Select(f => f.Name));
        }

        [Theory]
        [InlineData("1.0.0", true, null, "1.0.0-alpha")]
        [InlineData("1.0.0", true, "0.9.0-beta", "1.0.0-beta")]
        [InlineData("1.0.0-rc", true, "0.9.0-beta", "1.0.0-rc")]
        [InlineData("1.0.0-rc", false, null, "1.0.0")]
        public void Switching_a_version_to_prerelease_brings_back_the_earlier_label(string version, bool isPrerelease, string earlier, string expected)
        {
            ProjectVersion.TryParse(version, out var parsed);
            ProjectVersion earlierVersion = null;
            if (earlier != null)
            {
                ProjectVersion.TryParse(earlier, out earlierVersion);
            }

            Assert.Equal(expected, ProjectVersion.SetIsPrerelease(parsed, isPrerelease, earlierVersion).ToString());
        }
    }
}
