using System;
using System.Threading.Tasks;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.NuGet3.Packages;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using Xunit;

namespace Enterprise.Tests.P177;

public class RobotFeedAuthorizationTests
{
    private static RobotFeedAuthorizationService Service(string robotKey, Func<string, bool> granted)
    {
        var rows = new MemoryRepository<UiRelease>();
        var environment = new UiEnvironment { Id = 1, Robots = { new UiRobot { Id = 1, LicenseKey = "robot-a" } } };
        rows.Rows.Add(new UiRelease { Id = 1, ProcessKey = "Invoices", ProcessVersion = "1.0.0", Environment = environment });
        var checker = Proxy.Of<IFeedPermissionChecker>(call => Task.FromResult(granted((string)call.Arguments[1])));
        var session = Proxy.Of<IUiSession>(call => call.Method.Name == "get_RobotKey" ? robotKey : null);
        return new RobotFeedAuthorizationService(checker, session, new ReleasesManager(rows));
    }

    [Fact]
    public async Task A_robot_reads_on_process_feeds_only_the_packages_released_to_it_and_never_beyond_the_users_permissions()
    {
        var processes = new InternalFeedInfo { Purpose = FeedType.Processes };
        var libraries = new InternalFeedInfo { Purpose = FeedType.Library };
        var asked = "";
        var robotA = Service("robot-a", name => { asked = name; return name == "Packages.View"; });

        Assert.True(await robotA.IsAuthorizedAsync(processes, FeedPermission.Download, "Invoices"));
        Assert.Equal("Packages.View", asked);
        Assert.False(await robotA.IsAuthorizedAsync(processes, FeedPermission.Metadata, "Payroll"));
        Assert.False(await robotA.IsAuthorizedAsync(processes, FeedPermission.Upload, "Invoices"));
        Assert.Equal("Packages.Create", asked);

        var robotB = Service("robot-b", _ => true);
        Assert.False(await robotB.IsAuthorizedAsync(processes, FeedPermission.Download, "Invoices"));
        Assert.True(await robotB.IsAuthorizedAsync(libraries, FeedPermission.Download, "Invoices"));
        Assert.True(await robotB.IsAuthorizedAsync(processes, FeedPermission.Delete, "Invoices"));
        Assert.True(await Service(null, _ => true).IsAuthorizedAsync(processes, FeedPermission.Download, "Payroll"));
    }
}
