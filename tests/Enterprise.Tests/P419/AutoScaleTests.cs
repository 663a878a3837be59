using System;
using System.Threading.Tasks;
using Enterprise.Tests.P358;
using Microsoft.Extensions.Options;
using Abp.Runtime.Caching;
using UiPath.Orchestrator.CloudRobots;
using UiPath.Orchestrator.CloudRobots.AutoScale;
using UiPath.Orchestrator.CloudRobots.AutoScale.Model;
using UiPath.Orchestrator.Core.AutoScale;
using Xunit;

namespace Enterprise.Tests.P419;

public class AutoScaleTests
{
    private static TemplateInfo Template(double scaleFactor = 1, int minMachines = 0, bool active = true, params TemplateRuntimeInfo[] runtimes)
    {
        var template = new TemplateInfo { IsTemplateVersionActive = active, AllocationScaleFactor = scaleFactor, MinMachinesAvailable = minMachines };
        template.Runtimes.AddRange(runtimes);
        return template;
    }

    private static TemplateRuntimeInfo Runtime(GrowthRuntimes type, int slots, int pending, int running = 0) =>
        new TemplateRuntimeInfo { RuntimeType = type, Slots = slots, PendingJobsCount = pending, RunningJobsCount = running };

    [Fact]
    public async Task HeartbeatTracker_KeepsTheLastHeartbeatOfATemplate_UntilItExpires()
    {
        using var host = new CoreTestHost();
        var tracker = new AutoScaleHeartbeatTracker(host.Resolve<ICacheManager>(),
            Options.Create(new CloudRobotsConfig { HeartbeatTrackingExpiryTime = TimeSpan.FromMilliseconds(300) }));
        var pool = Guid.NewGuid();
        var time = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc);

        await tracker.TrackHeartbeatAsync(7, Guid.NewGuid(), Guid.NewGuid(), time.AddMinutes(-1));
        await tracker.TrackHeartbeatAsync(7, pool, Guid.Empty, time);
        var tracked = await tracker.GetTrackingAsync(7);

        Assert.Equal((pool, time), (tracked.PoolKey, tracked.ServerTime));
        Assert.Null(await tracker.GetTrackingAsync(8));
        await Task.Delay(600);
        Assert.Null(await tracker.GetTrackingAsync(7));
    }

    [Fact]
    public void Growth_AddsTheScaledGapPerRuntime_OverTheMinimumMachines()
    {
        // 5 unattended jobs on 2 slots need 3 machines, plus 1 kept free: 4; 1 headless job needs 1 + 1.
        var target = GrowthTarget.GetGrowthTarget(Template(0.5, 1, true,
            Runtime(GrowthRuntimes.Unattended, 2, 3, 2),
            Runtime(GrowthRuntimes.Headless, 1, 1)), 1);

        Assert.Equal((GrowOrShrink.Grow, 4, 2), (target.GrowOrShrink, target.DesiredMachinesCount, target.MaxGrowth));
        Assert.Equal(GrowthRuntimes.Unattended | GrowthRuntimes.Headless, target.GrowthRuntimes);
        Assert.Equal("Grow:Unattended, Headless:1->4", target.ToString());
    }

    [Fact]
    public void Growth_LevelsShrinksOrStops()
    {
        var idle = GrowthTarget.GetGrowthTarget(Template(1, 2, true, Runtime(GrowthRuntimes.Unattended, 2, 0)), 2);
        var lessWork = GrowthTarget.GetGrowthTarget(Template(1, 0, true, Runtime(GrowthRuntimes.Unattended, 4, 1), Runtime(GrowthRuntimes.Headless, 0, 9)), 3);
        var inactive = GrowthTarget.GetGrowthTarget(Template(1, 0, false, Runtime(GrowthRuntimes.Unattended, 1, 50)), 3);

        Assert.Equal((GrowOrShrink.Level, 2, 0), (idle.GrowOrShrink, idle.DesiredMachinesCount, idle.MaxGrowth));
        Assert.Equal((GrowOrShrink.Shrink, 1), (lessWork.GrowOrShrink, lessWork.DesiredMachinesCount));
        Assert.Equal((GrowOrShrink.Shrink, 0, GrowthRuntimes.None), (inactive.GrowOrShrink, inactive.DesiredMachinesCount, inactive.GrowthRuntimes));
    }

    [Fact]
    public void Licenses_CapTheGrowthByTheMachinesTheirSlotsFill()
    {
        var stats = new TenantLicenseUsageStats();
        stats.Unattended.Available = 10;
        stats.Headless.Available = 1;
        var target = GrowthTarget.GetGrowthTarget(Template(1, 0, true,
            Runtime(GrowthRuntimes.Unattended, 4, 40),
            Runtime(GrowthRuntimes.Headless, 1, 20)), 0);

        Assert.Equal(2, target.EnforceLicenses(5, stats));
        Assert.Equal(1, target.EnforceLicenses(1, stats));
        stats.Unattended.Available = 0;
        Assert.Equal(1, target.EnforceLicenses(5, stats));
    }

    [Fact]
    public void Licenses_DoNotLimitCloudRuntimes_OrAPoolThatDoesNotGrow()
    {
        var stats = new TenantLicenseUsageStats();
        var cloud = GrowthTarget.GetGrowthTarget(Template(1, 0, true, Runtime(GrowthRuntimes.AutomationCloud, 1, 8)), 0);
        var level = GrowthTarget.GetGrowthTarget(Template(1, 0, true, Runtime(GrowthRuntimes.Unattended, 1, 2)), 2);
        stats.Unattended.Available = 100;

        Assert.Equal(8, cloud.EnforceLicenses(8, stats));
        Assert.Equal(0, level.EnforceLicenses(3, stats));
    }
}
