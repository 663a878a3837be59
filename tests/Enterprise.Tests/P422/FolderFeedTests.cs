using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using Xunit;

namespace Enterprise.Tests.P422;

public class FolderFeedTests
{
    [Fact]
    public async Task A_folders_feed_is_its_own_the_processes_feed_before_the_library_feed_else_its_tenants_processes_feed()
    {
        using var host = new PackagesTestHost();
        var tenantProcesses = host.AddFeed("Processes", FeedType.Processes);
        var library = host.AddFeed("Libraries-a", FeedType.LibraryFolder);
        var processes = host.AddFeed("Processes-a", FeedType.ProcessFolder);
        var onlyLibrary = host.AddFeed("Libraries-b", FeedType.LibraryFolder);
        var folderIds = new long[] { 1, 2, 3 };
        foreach (var id in folderIds)
        {
            host.Folders.Rows.Add(new UiOrganizationUnit { Id = id, TenantId = 1, FullyQualifiedName = "F" + id, Code = "0000" + id });
        }

        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 1, PackageFeedId = library.Id });
        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 1, PackageFeedId = processes.Id });
        host.FolderFeeds.Rows.Add(new UiOrganizationUnitPackageFeed { OrganizationUnitId = 2, PackageFeedId = onlyLibrary.Id });

        var feeds = await host.Request(() => host.Resolve<FeedsManager>().GetFolderFeedOrDefaultAsync(folderIds));

        Assert.Equal(new[] { processes.Id, onlyLibrary.Id, tenantProcesses.Id }, folderIds.Select(id => feeds[id].FeedInfo.Id));
    }
}
