using System;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P422;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Packages.Feeds;
using Xunit;

namespace Enterprise.Tests.P133;

public class PackageFeedsServiceTests
{
    [Fact]
    public async Task Accessible_feeds_of_the_session_user_publish_to_the_tenant_upload_addresses_or_to_their_own_feed()
    {
        using var host = new PackagesTestHost(typeof(ApplicationPackagesTestModule));
        var processes = host.AddFeed("Processes", FeedType.Processes);
        host.AddFeed("Libraries", FeedType.Library);
        var personal = host.AddFeed("Processes-c", FeedType.ProcessFolder);
        host.Folders.Rows.Add(new UiOrganizationUnit { Id = 4, FullyQualifiedName = "Ann's workspace", Code = "00004", OwnerId = 7 });
        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 4, PackageFeedId = personal.Id });
        FeedsTests.UseDirectory(host);
        var service = host.Resolve<IPackageFeedsService>();

        var feeds = (await host.Request(() => service.GetAccessibleFeedsAsync("https://server/", new Version(21, 10)))).ToList();

        Assert.Equal(new[] { FeedType.Processes, FeedType.Library, FeedType.ProcessFolder }, feeds.Select(f => f.Purpose));
        Assert.Equal(processes.Id, feeds[0].Id);
        Assert.Equal("https://server/odata/Processes/UploadPackage", feeds[0].PublishUrl);
        Assert.Equal("https://server/odata/Libraries/UploadPackage", feeds[1].PublishUrl);
        Assert.Equal($"https://server/v3/{personal.Id}/index.json", feeds[2].FeedUrl);
        Assert.Equal(feeds[2].FeedUrl, feeds[2].PublishUrl);
        Assert.Equal(4, feeds[2].FolderId);
    }
}
