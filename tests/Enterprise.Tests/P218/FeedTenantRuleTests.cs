using System.Threading.Tasks;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Enterprise.Tests.P007;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using Xunit;

namespace Enterprise.Tests.P218;

public class FeedTenantRuleTests
{
    /// <summary>
    /// A user of tenant 2 whose own tenant grants every package permission: on another tenant's or the
    /// host's feeds it may only read the host's libraries feed and public feeds, as the legacy routes let it.
    /// </summary>
    [Fact]
    public async Task A_user_only_reads_the_hosts_libraries_feed_and_public_feeds_of_others_and_writes_none()
    {
        var service = new FeedAuthorizationService(Proxy.Of<IFeedPermissionChecker>(_ => Task.FromResult(true)))
        {
            AbpSession = Proxy.Of<IAbpSession>(call => call.Method.Name == "get_TenantId" ? 2 : null),
        };
        var own = new InternalFeedInfo { Tenant = new TenantInfo(2, "globex"), Purpose = FeedType.Processes };
        var hostLibraries = new InternalFeedInfo { Purpose = FeedType.Library };
        var otherPublic = new InternalFeedInfo { Tenant = new TenantInfo(1, "acme"), Purpose = FeedType.Library, IsPublic = true };

        Assert.True(await service.IsAuthorizedAsync(own, FeedPermission.Delete, "A"));
        foreach (var feed in new[] { hostLibraries, otherPublic })
        {
            Assert.True(await service.IsAuthorizedAsync(feed, FeedPermission.Download, "A"));
            Assert.False(await service.IsAuthorizedAsync(feed, FeedPermission.Upload));
            Assert.False(await service.IsAuthorizedAsync(feed, FeedPermission.Delete, "A"));
        }
    }
}
