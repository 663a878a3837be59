using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Enterprise.Tests.P262;
using UiPath.Orchestrator.Core.BackgroundJobs;
using UiPath.Orchestrator.Core.BackgroundJobs.Process;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Scheduling.Jobs;
using Quartz;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Scheduling;
using UiPath.Orchestrator.Scheduling.Configuration;
using Xunit;

namespace Enterprise.Tests.P358;

[DependsOn(typeof(UiPathAbpQuartzModule), typeof(CoreTestModule))]
public class ScheduledProcessTestModule : AbpModule
{
}

public class ScheduledProcessTests
{
    [Fact]
    public async Task An_enabled_schedule_starts_its_process_through_the_scheduler_with_a_pending_job_per_robot_which_a_stop_ends()
    {
        var quartz = new QuartzConfiguration();
        using var host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<ILazyComponentLoader>().ImplementedBy<LazyOfTComponentLoader>(),
            Component.For<IUiPathAbpQuartzConfiguration>().Instance(quartz)), typeof(ScheduledProcessTestModule));
        try
        {
            host.Add<UiTenant, int>(new UiTenant { TenancyName = "acme", Name = "Acme" });
            host.Add<UiProcessSchedule, long>(new UiProcessSchedule
            {
                TenantId = 1, OrganizationUnitId = 3, Name = "Nightly", StartProcessCron = "0 0 2 * * ?", StartStrategy = 0,
                Release = new UiRelease { Key = Guid.NewGuid(), Name = "Invoices", OrganizationUnitId = 3 },
                ExecutorRobots = new List<UiRobot> { new UiRobot { Name = "r1" }, new UiRobot { Name = "r2" } },
            });

            await host.InTenantAsync(1, async () => { await host.Resolve<ProcessSchedulesManager>().SetEnabledAsync(new[] { 1L }, true); return 0; });
            var schedule = host.InUnitOfWork(() => host.Resolve<IRepository<UiProcessSchedule, long>>().Get(1));
            Assert.True(schedule.Enabled);
            await host.Resolve<IRecurringJobManager>().RunRecurringJobAsync(schedule.ExternalJobKey);

            var jobs = host.InUnitOfWork(() => host.Resolve<IRepository<UiJob, long>>().GetAllList());
            Assert.Equal(new long?[] { 1, 2 }, jobs.Select(j => j.RobotId).OrderBy(id => id));
            Assert.All(jobs, job => Assert.Equal((1, JobState.Pending, 1L, 3L), (job.TenantId, job.State, job.StartingScheduleId, job.OrganizationUnitId)));

            Assert.Equal(BackgroundJobAction.Delete, await host.Resolve<StopProcessJob>().ExecuteAsync(new StopProcessJobArgs { ScheduleId = 1, Strategy = StopStrategy.Kill }));
            Assert.All(host.InUnitOfWork(() => host.Resolve<IRepository<UiJob, long>>().GetAllList()), job => Assert.Equal(JobState.Stopped, job.State));
        }
        finally
        {
            await quartz.Scheduler.Shutdown(false);
            await quartz.SystemScheduler.Shutdown(false);
        }
    }

    [Fact]
    public async Task A_system_job_runs_through_the_scheduler_s_job_wrapper_with_the_system_jobs_arguments()
    {
        var quartz = new QuartzConfiguration();
        var calculated = 0;
        using var host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<ILazyComponentLoader>().ImplementedBy<LazyOfTComponentLoader>(),
            Component.For<IUiPathAbpQuartzConfiguration>().Instance(quartz),
            Component.For<IQueueProcessingRecordsRepository>().Instance(P007.Proxy.Of<IQueueProcessingRecordsRepository>(_ => Task.FromResult(++calculated)))), typeof(ScheduledProcessTestModule));
        try
        {
            await RunSystemJobAsync<GenerateReportsJob>(host);

            Assert.Equal(1, calculated);
        }
        finally
        {
            await quartz.Scheduler.Shutdown(false);
            await quartz.SystemScheduler.Shutdown(false);
        }
    }

    /// <summary>
    /// Runs the system job as the scheduler's job wrapper runs it.
    /// </summary>
    internal static async Task RunSystemJobAsync<TJob>(CoreTestHost host)
    {
        var context = new SyncJobExecutionContext
        {
            JobDetail = JobBuilder.Create<QuartzJob>().SetJobData(Abp.Quartz.QuartzJobDataWrapper.WrapJobType(typeof(TJob), new BaseSystemJobArgs())).Build(),
        };

        await host.Resolve<QuartzJob>().Execute(context);

        Assert.Null(context.Result);
    }
}
