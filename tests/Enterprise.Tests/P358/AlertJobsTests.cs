using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Modules;
using Abp.Notifications;
using Abp.Timing;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Enterprise.Tests.P262;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.Alerts;
using UiPath.Orchestrator.Core.Alerts.Model;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Scheduling;
using UiPath.Orchestrator.Scheduling.Configuration;
using Xunit;

namespace Enterprise.Tests.P358;

/// <summary>
/// The scheduler is not started: the tests run the system jobs through its job wrapper themselves.
/// </summary>
[DependsOn(typeof(UiPathAbpQuartzModule), typeof(CoreTestModule))]
public class AlertJobsTestModule : AbpModule
{
    public override void PreInitialize() => Configuration.BackgroundJobs.IsJobExecutionEnabled = false;
}

public class AlertJobsTests
{
    [Fact]
    public async Task Robots_that_stopped_reporting_are_marked_unresponsive_once_and_alert_their_tenant()
    {
        await InHostAsync(async host =>
        {
            host.Add<UiRobot, long>(new UiRobot { Name = "r1" }, new UiRobot { Name = "r2" });
            host.Add<UiSession, long>(
                new UiSession { TenantId = 1, RobotId = 1, OrganizationUnitId = 3, State = RobotState.Busy, ReportingTime = Clock.Now.AddMinutes(-10) },
                new UiSession { TenantId = 1, RobotId = 2, State = RobotState.Available, ReportingTime = Clock.Now },
                new UiSession { TenantId = 2, RobotId = 2, State = RobotState.Disconnected, ReportingTime = Clock.Now.AddMinutes(-10) });

            await ScheduledProcessTests.RunSystemJobAsync<DetectNotRespondingRobotsJob>(host);
            await ScheduledProcessTests.RunSystemJobAsync<DetectNotRespondingRobotsJob>(host);

            var sessions = host.InUnitOfWork(() => host.Resolve<IRepository<UiSession, long>>().GetAllList());
            Assert.Equal(new[] { true, false, false }, sessions.OrderBy(s => s.Id).Select(s => s.IsUnresponsive));
            var alert = Assert.Single(host.InUnitOfWork(() => host.Resolve<IRepository<NotificationInfo, Guid>>().GetAllList()));
            Assert.Equal((NotificationNames.RobotNotResponding, "1", NotificationSeverity.Error), (alert.NotificationName, alert.TenantIds, alert.Severity));
            var data = JsonConvert.DeserializeObject<RobotNotRespondingNotificationData>(alert.Data);
            Assert.Equal((1L, "r1", 3L), (data.RobotId, data.RobotName, Convert.ToInt64(data["OrganizationUnitId"])));
        });
    }

    [Fact]
    public async Task A_run_marks_every_timed_out_session_and_alerts_at_most_the_capped_number_the_oldest_first()
    {
        await InHostAsync(async host =>
        {
            ((P126.SettingsProvider)host.Resolve<UiPath.Orchestrator.Configuration.ISettingsProvider>()).AppSettings["SystemJobs.DetectNotRespondingRobots.MaxAlertCount"] = "1";
            host.Add<UiRobot, long>(new UiRobot { Name = "r1" }, new UiRobot { Name = "r2" });
            host.Add<UiSession, long>(
                new UiSession { TenantId = 1, RobotId = 1, State = RobotState.Busy, ReportingTime = Clock.Now.AddMinutes(-10) },
                new UiSession { TenantId = 1, RobotId = 2, State = RobotState.Available, ReportingTime = Clock.Now.AddMinutes(-20) });
            string Marked() => string.Join(",", host.InUnitOfWork(() => host.Resolve<IRepository<UiSession, long>>().GetAllList()).OrderBy(s => s.Id).Select(s => s.IsUnresponsive));

            await ScheduledProcessTests.RunSystemJobAsync<DetectNotRespondingRobotsJob>(host);
            Assert.Equal("True,True", Marked());
            var alert = Assert.Single(host.InUnitOfWork(() => host.Resolve<IRepository<NotificationInfo, Guid>>().GetAllList()));
            Assert.Equal(2L, JsonConvert.DeserializeObject<RobotNotRespondingNotificationData>(alert.Data).RobotId);
        });
    }

    [Fact]
    public async Task A_distribution_pass_gives_a_published_alert_to_its_tenants_subscribers_and_drops_stale_ones()
    {
        await InHostAsync(async host =>
        {
            host.Add<NotificationSubscriptionInfo, Guid>(
                new NotificationSubscriptionInfo(Guid.NewGuid(), 1, 5, NotificationNames.RobotNotResponding),
                new NotificationSubscriptionInfo(Guid.NewGuid(), 2, 6, NotificationNames.RobotNotResponding),
                new NotificationSubscriptionInfo(Guid.NewGuid(), 1, 7, NotificationNames.InsightsSisenseCustomTableCountOverThreshold));
            await host.InTenantAsync(1, async () => { await host.Resolve<AlertsManager>().PublishAsync(new RobotNotRespondingNotificationData { RobotId = 1 }, 1, null); return 0; });
            host.Add<NotificationInfo, Guid>(new NotificationInfo(Guid.NewGuid()) { NotificationName = NotificationNames.RobotNotResponding, TenantIds = "1", CreationTime = Clock.Now.AddHours(-1) });

            await ScheduledProcessTests.RunSystemJobAsync<NotificationDistributerJob>(host);

            var received = Assert.Single(host.InUnitOfWork(() => host.Resolve<IRepository<UserNotificationInfo, Guid>>().GetAllList()));
            var notification = Assert.Single(host.InUnitOfWork(() => host.Resolve<IRepository<TenantNotificationInfo, Guid>>().GetAllList()));
            Assert.Equal((1, 5L, notification.Id), (received.TenantId, received.UserId, received.TenantNotificationId));
            Assert.Equal((1, NotificationNames.RobotNotResponding), (notification.TenantId, notification.NotificationName));
            Assert.Empty(host.InUnitOfWork(() => host.Resolve<IRepository<NotificationInfo, Guid>>().GetAllList()));
        });
    }

    private static async Task InHostAsync(Func<CoreTestHost, Task> test)
    {
        var quartz = new QuartzConfiguration();
        using var host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<ILazyComponentLoader>().ImplementedBy<LazyOfTComponentLoader>(),
            Component.For<IUiPathAbpQuartzConfiguration>().Instance(quartz)), typeof(AlertJobsTestModule));
        try
        {
            await test(host);
        }
        finally
        {
            await quartz.Scheduler.Shutdown(false);
            await quartz.SystemScheduler.Shutdown(false);
        }
    }
}
