using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Resources.Enums;
using Xunit;

namespace Enterprise.Tests.P133;

public class ProcessPackagesServiceTests
{
    private static (ProcessPackagesService Service, ReleasesManager Releases, MemoryRepository<UiRelease> Rows) Service(string robotKey)
    {
        var rows = new MemoryRepository<UiRelease>();
        var environment = new UiEnvironment { Id = 1, Robots = { new UiRobot { Id = 1, LicenseKey = "robot-a" } } };
        rows.Rows.AddRange(new[]
        {
            new UiRelease { Id = 1, ProcessKey = "Invoices", ProcessVersion = "1.0.0", OrganizationUnitId = 5, Environment = environment },
            new UiRelease { Id = 2, ProcessKey = "Invoices", ProcessVersion = "1.1.0", OrganizationUnitId = 6 },
            new UiRelease { Id = 3, ProcessKey = "Payroll", ProcessVersion = "2.0.0", OrganizationUnitId = 5 },
        });
        var releases = new ReleasesManager(rows);
        var service = new ProcessPackagesService(null, null, releases, null, null, null, null, null)
        {
            Session = Proxy.Of<IUiSession>(call => call.Method.Name == "get_RobotKey" ? robotKey : null),
        };
        return (service, releases, rows);
    }

    [Fact]
    public async Task A_robot_downloads_only_processes_released_to_its_environment_and_users_are_not_checked()
    {
        await Service("robot-a").Service.ValidateOwnershipAsync("Invoices:1.0.0");
        await Service(null).Service.ValidateOwnershipAsync("Payroll:2.0.0");

        var refused = await Assert.ThrowsAsync<AuthorizationException>(() => Service("robot-b").Service.ValidateOwnershipAsync("Invoices:1.0.0"));
        Assert.Equal(ErrorCode.NotAllowedToDownloadPackage, refused.Code);
        await Assert.ThrowsAsync<AuthorizationException>(() => Service("robot-a").Service.ValidateOwnershipAsync("Payroll:2.0.0"));
    }

    [Fact]
    public async Task The_active_versions_and_the_deleted_release_versions_are_those_of_the_folder_when_one_is_given()
    {
        var (_, releases, rows) = Service(null);

        Assert.Equal(new[] { "1.0.0", "1.1.0" }, (await releases.GetActivePackageVersionsByPackageIdAsync("Invoices", null)).OrderBy(v => v));
        Assert.Equal(new[] { "1.1.0" }, await releases.GetActivePackageVersionsByPackageIdAsync("Invoices", 6));

        await releases.DeleteReleaseVersionsByProcessVersion("Invoices", "1.0.0", 6);
        Assert.Equal(3, rows.Rows.Count);
        await releases.DeleteReleaseVersionsByProcessVersion("Invoices", "1.0.0", null);
        Assert.Equal(new long[] { 2, 3 }, rows.Rows.Select(r => r.Id));
    }
}
