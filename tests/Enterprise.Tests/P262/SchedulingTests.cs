using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IBackgroundJobConfiguration = Abp.BackgroundJobs.IBackgroundJobConfiguration;
using IBackgroundJobManager = Abp.BackgroundJobs.IBackgroundJobManager;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Castle.Core.Logging;
using Quartz;
using Quartz.Impl;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.BackgroundJobs;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Scheduling.Configuration;
using UiPath.Orchestrator.Scheduling.Jobs;
using UiPath.Orchestrator.Scheduling.Listeners;
using UiPath.Orchestrator.Scheduling.Manager;
using UiPath.Orchestrator.Scheduling.Validators;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Calendar = UiPath.Orchestrator.Core.Scheduling.Calendar;

namespace Enterprise.Tests.P262;

public class RecordingArgs
{
    public string Value { get; set; }
}

// Also a framework background job, as the jobs that are enqueued are.
public class RecordingJob : IAsyncBackgroundJob<RecordingArgs>, Abp.BackgroundJobs.IBackgroundJob<RecordingArgs>
{
    void Abp.BackgroundJobs.IBackgroundJob<RecordingArgs>.Execute(RecordingArgs args) => ExecuteAsync(args).GetAwaiter().GetResult();

    public static readonly ConcurrentQueue<string> Runs = new();

    public static BackgroundJobAction Action { get; set; } = BackgroundJobAction.None;

    public Task<BackgroundJobAction> ExecuteAsync(RecordingArgs args)
    {
        Runs.Enqueue(args.Value);
        return Task.FromResult(Action);
    }
}

internal sealed class QuartzConfiguration : IUiPathAbpQuartzConfiguration
{
    public IScheduler Scheduler { get; } = NewScheduler();

    public IScheduler SystemScheduler { get; } = NewScheduler();

    // In-memory job store, under a name of its own so that tests don't share a scheduler.
    private static IScheduler NewScheduler() => new StdSchedulerFactory(new NameValueCollection
    {
        ["quartz.scheduler.instanceName"] = Guid.NewGuid().ToString(),
        ["quartz.threadPool.threadCount"] = "1",
    }).GetScheduler().GetAwaiter().GetResult();
}

internal sealed class JobConfiguration : IBackgroundJobConfiguration
{
    public bool IsJobExecutionEnabled { get; set; } = true;
    public int? CleanUserTokenPeriod { get; set; }
    public TimeSpan? UserTokenExpirationPeriod { get; set; }
    public int MaxWaitingJobToProcessPerPeriod { get; set; }
    public IAbpStartupConfiguration AbpConfiguration => null;
}

internal sealed class SettingsProvider : ISettingsProvider
{
    public Dictionary<string, string> ConnectionStrings { get; } = new();
    public string GetAppSettingsValue(string key) => null;
    public string GetSecureAppSettingsValue(string key) => null;
    public string GetConnectionString(string connectionStringName) => ConnectionStrings[connectionStringName];
    public IEnumerable<KeyValuePair<string, string>> GetAppSettings() => Array.Empty<KeyValuePair<string, string>>();
}

[Collection(Enterprise.Tests.P248.ProgramHost.Collection)]
public sealed class SchedulingTests : IDisposable
{
    private readonly QuartzConfiguration _quartz = new();
    private readonly IocManager _ioc = new();
    private readonly QuartzRecurringJobManager _jobs;

    public SchedulingTests()
    {
        _ioc.Register<QuartzJob>(DependencyLifeStyle.Transient);
        _ioc.Register<RecordingJob>(DependencyLifeStyle.Transient);
        _jobs = new QuartzRecurringJobManager(_quartz, new JobConfiguration(), NullLogger.Instance, _ioc);
    }

    public void Dispose()
    {
        _quartz.Scheduler.Shutdown(false).GetAwaiter().GetResult();
        _quartz.SystemScheduler.Shutdown(false).GetAwaiter().GetResult();
        _ioc.Dispose();
    }

    private static TriggerArgs Daily(string calendar = null) => new()
    {
        CronExpression = "0 0 12 * * ?",
        TimeZone = TimeZoneInfo.Utc,
        CalendarName = calendar,
        Description = "daily",
    };

    [Fact]
    public async Task AddRecurringJob_StoresACronJobAndComputesItsNextOccurrence()
    {
        var key = await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs { Value = "a" }, Daily(), "schedule-1");

        Assert.Equal("schedule-1", key);
        var trigger = Assert.IsAssignableFrom<ICronTrigger>((await _quartz.Scheduler.GetTriggersOfJob(new JobKey(key))).Single());
        Assert.Equal("0 0 12 * * ?", trigger.CronExpressionString);
        Assert.Equal(MisfireInstruction.CronTrigger.DoNothing, trigger.MisfireInstruction);
        Assert.True((await _quartz.Scheduler.GetJobDetail(new JobKey(key))).Durable);

        var next = await _jobs.GetCronNextOccurrenceAsync(Daily());
        Assert.NotNull(next);
        Assert.Equal(12, next.Value.Hour);
        Assert.True(next.Value > DateTime.UtcNow && next.Value <= DateTime.UtcNow.AddDays(1));
    }

    [Fact]
    public async Task AddRecurringJob_RefusesAnInvalidCronOrAPastEnd()
    {
        var invalid = await Assert.ThrowsAsync<BadRequestException>(() => _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(
            new RecordingArgs(), new TriggerArgs { CronExpression = "not a cron", TimeZone = TimeZoneInfo.Utc }));
        Assert.Equal(ErrorCode.InvalidCron, invalid.Code);
        Assert.Contains("'The cron expression is not valid.'", invalid.Message);

        var ended = Daily();
        ended.EndAt = DateTimeOffset.UtcNow.AddDays(-1);
        var past = await Assert.ThrowsAsync<BadRequestException>(() => _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), ended));
        Assert.Equal(ErrorCode.ScheduleEndDateBeforeStartDate, past.Code);

        Assert.Null(await _jobs.GetCronNextOccurrenceAsync(ended));
        Assert.Empty(await _quartz.Scheduler.GetJobGroupNames());
    }

    [Fact]
    public async Task AnEndBeforeTheNextFire_RunsAQueueScheduleOnceAtItsEnd_AndRefusesOtherSchedules()
    {
        var end = DateTimeOffset.UtcNow.AddMinutes(10);
        var queue = new QueueTriggerArgs { CronExpression = "0 0 0 1 1 ? 2099", TimeZone = TimeZoneInfo.Utc, EndAt = end };
        var key = await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), queue);

        var trigger = Assert.IsAssignableFrom<ISimpleTrigger>((await _quartz.Scheduler.GetTriggersOfJob(new JobKey(key))).Single());
        Assert.InRange(trigger.StartTimeUtc, end.AddMinutes(-1), end.AddMinutes(1));

        var other = new TriggerArgs { CronExpression = queue.CronExpression, TimeZone = TimeZoneInfo.Utc, EndAt = end };
        var refused = await Assert.ThrowsAsync<BadRequestException>(() => _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), other));
        Assert.Equal(ErrorCode.ScheduleEndDateBeforeStartDate, refused.Code);
    }

    [Fact]
    public async Task UpdateAndDeleteRecurringJobs()
    {
        await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), Daily(), "k1");
        await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), Daily(), "k2");

        var weekly = new TriggerArgs { CronExpression = "0 0 8 ? * MON", TimeZone = TimeZoneInfo.Utc };
        await _jobs.UpdateRecurringJobAsync<RecordingJob, RecordingArgs>("k1", new RecordingArgs { Value = "new" }, weekly);
        var trigger = (ICronTrigger)(await _quartz.Scheduler.GetTriggersOfJob(new JobKey("k1"))).Single();
        Assert.Equal("0 0 8 ? * MON", trigger.CronExpressionString);

        var missing = await Assert.ThrowsAsync<LocalizedException>(() => _jobs.UpdateRecurringJobAsync<RecordingJob, RecordingArgs>("none", new RecordingArgs(), weekly));
        Assert.Equal(ErrorCode.InternalError, missing.Code);

        await _jobs.DeleteRecurringJobAsync("k1");
        await _jobs.DeleteRecurringJobAsync("k1");
        await _jobs.DeleteRecurringJobsAsync(new[] { "k2", "gone" });
        Assert.False(await _quartz.Scheduler.CheckExists(new JobKey("k1")));
        Assert.False(await _quartz.Scheduler.CheckExists(new JobKey("k2")));
    }

    [Fact]
    public async Task AnUpdateWithAnInvalidCron_KeepsTheExistingJob()
    {
        await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), Daily(), "kept");

        var invalid = await Assert.ThrowsAsync<BadRequestException>(() => _jobs.UpdateRecurringJobAsync<RecordingJob, RecordingArgs>(
            "kept", new RecordingArgs(), new TriggerArgs { CronExpression = "not a cron", TimeZone = TimeZoneInfo.Utc }));

        Assert.Equal(ErrorCode.InvalidCron, invalid.Code);
        var trigger = (ICronTrigger)(await _quartz.Scheduler.GetTriggersOfJob(new JobKey("kept"))).Single();
        Assert.Equal("0 0 12 * * ?", trigger.CronExpressionString);
    }

    [Fact]
    public async Task RunRecurringJob_RunsTheWrappedJobWithItsArguments()
    {
        var value = Guid.NewGuid().ToString();
        await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs { Value = value }, Daily(), "run-me");

        await _jobs.RunRecurringJobAsync("run-me");

        Assert.Contains(value, RecordingJob.Runs);
        await Assert.ThrowsAsync<NotFoundException>(() => _jobs.RunRecurringJobAsync("unknown"));
    }

    [Fact]
    public async Task AJobAskingForDeletion_UnschedulesTheTriggerThatFiredIt()
    {
        var key = await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs { Value = "delete" }, Daily());
        var trigger = (await _quartz.Scheduler.GetTriggersOfJob(new JobKey(key))).Single();
        var job = _ioc.Resolve<QuartzJob>();
        RecordingJob.Action = BackgroundJobAction.Delete;
        try
        {
            var context = new SyncJobExecutionContext { JobDetail = await _quartz.Scheduler.GetJobDetail(new JobKey(key)), Scheduler = _quartz.Scheduler, Trigger = trigger };
            await job.Execute(context);
            Assert.Null(context.Result);
        }
        finally
        {
            RecordingJob.Action = BackgroundJobAction.None;
        }

        Assert.Null(await _quartz.Scheduler.GetTrigger(trigger.Key));
    }

    [Fact]
    public async Task Enqueue_SchedulesAOneOffJobInTheBackgroundJobGroup()
    {
        var id = await _jobs.EnqueueAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), delay: TimeSpan.FromHours(1));

        Assert.Equal(string.Empty, id);
        var jobKey = (await _quartz.Scheduler.GetJobKeys(Quartz.Impl.Matchers.GroupMatcher<JobKey>.GroupEquals("BACKGROUND_JOB"))).Single();
        var trigger = (await _quartz.Scheduler.GetTriggersOfJob(jobKey)).Single();
        Assert.InRange(trigger.StartTimeUtc, DateTimeOffset.Now.AddMinutes(59), DateTimeOffset.Now.AddMinutes(61));
    }

    [Fact]
    public async Task Calendars_AreCreatedOnUse_KeepHolidays_AndCantBeDeletedWhileUsed()
    {
        var calendars = new QuartzCalendarManager(_quartz);
        var holiday = new DateTime(2099, 12, 25);
        await _jobs.AddRecurringJobAsync<RecordingJob, RecordingArgs>(new RecordingArgs(), Daily("holidays"));
        Assert.Empty((await calendars.GetHolidaysAsync("holidays")).Dates);

        await calendars.SetHolidaysAsync("holidays", new Calendar(TimeZoneInfo.Utc, new[] { holiday }));
        Assert.Equal(new[] { holiday }, (await calendars.GetHolidaysAsync("holidays")).Dates);
        Assert.False(await _jobs.IsTimeIncluded(Daily("holidays"), new DateTimeOffset(holiday.AddHours(12), TimeSpan.Zero)));
        Assert.True(await _jobs.IsTimeIncluded(Daily("holidays"), new DateTimeOffset(holiday.AddDays(1), TimeSpan.Zero)));
        Assert.True(await _jobs.IsTimeIncluded(Daily(), new DateTimeOffset(holiday, TimeSpan.Zero)));

        var zone = TimeZoneInfo.CreateCustomTimeZone("plus2", TimeSpan.FromHours(2), "plus2", "plus2");
        await calendars.UpdateTimeZoneForCalendarsAsync(zone, new[] { "holidays", "unknown" });
        Assert.Equal(zone.BaseUtcOffset, (await calendars.GetHolidaysAsync("holidays")).TimeZone.BaseUtcOffset);

        var conflict = await Assert.ThrowsAsync<BusinessConflictException>(() => calendars.DeleteCalendarAsync("holidays"));
        Assert.Equal(ErrorCode.CalendarConflict, conflict.Code);
        Assert.False(await calendars.DeleteCalendarAsync("unknown"));
    }

    [Fact]
    public async Task SystemJobs_AreScheduledPausedResumedAndRunOnTheDedicatedScheduler()
    {
        var systemJobs = new QuartzSystemJobsManager(_quartz, new JobConfiguration(), new SettingsProvider(), _ioc);
        var value = Guid.NewGuid().ToString();
        await systemJobs.ScheduleAsync<QuartzJob>(
            job => job.WithIdentity("SystemJob", "ORCHESTRATOR_INTERNAL").SetJobData(Abp.Quartz.QuartzJobDataWrapper.WrapJobData<RecordingJob, RecordingArgs>(new RecordingArgs { Value = value })),
            trigger => trigger.WithIdentity("SystemJob", "ORCHESTRATOR_INTERNAL").WithCronSchedule("0 0 3 * * ?"));
        var triggerKey = new TriggerKey("SystemJob", "ORCHESTRATOR_INTERNAL");

        await systemJobs.PauseSystemJobAsync("SystemJob");
        Assert.Equal(TriggerState.Paused, await _quartz.SystemScheduler.GetTriggerState(triggerKey));
        await systemJobs.ResumeSystemJobAsync("SystemJob");
        Assert.Equal(TriggerState.Normal, await _quartz.SystemScheduler.GetTriggerState(triggerKey));

        await systemJobs.RunSystemJobAsync("SystemJob");
        Assert.Contains(value, RecordingJob.Runs);

        await Assert.ThrowsAsync<NotFoundException>(() => systemJobs.PauseSystemJobAsync("Unknown"));
        await Assert.ThrowsAsync<NotFoundException>(() => systemJobs.ResumeSystemJobAsync("Unknown"));
        await Assert.ThrowsAsync<NotFoundException>(() => systemJobs.RunSystemJobAsync("Unknown"));
        Assert.False(await _quartz.Scheduler.CheckExists(new JobKey("SystemJob", "ORCHESTRATOR_INTERNAL")));

        await systemJobs.UnscheduleAsync(triggerKey);
        Assert.Null(await _quartz.SystemScheduler.GetTrigger(triggerKey));
    }

    [Fact]
    public void FinalizedTriggers_DisableScheduleUnlessAQueueScheduleHasNotEnded()
    {
        Assert.True(SchedulerListener.ShouldDisableScheduleForFinalizedTrigger(new UiProcessSchedule()));
        Assert.False(SchedulerListener.ShouldDisableScheduleForFinalizedTrigger(new UiProcessSchedule { QueueDefinitionId = 1 }));
        Assert.True(SchedulerListener.ShouldDisableScheduleForFinalizedTrigger(new UiProcessSchedule
        {
            QueueDefinitionId = 1, StopProcessDate = DateTime.UtcNow.AddDays(-1), TimeZoneId = "UTC",
        }));
        Assert.False(SchedulerListener.ShouldDisableScheduleForFinalizedTrigger(new UiProcessSchedule
        {
            QueueDefinitionId = 1, StopProcessDate = DateTime.UtcNow.AddDays(1), TimeZoneId = "UTC",
        }));
    }

    [Fact]
    public async Task FileConfiguration_BuildsNamedSchedulersWithTheNamedConnectionString()
    {
        var path = Path.Combine(Path.GetTempPath(), $"quartz-{Guid.NewGuid()}.config");
        var settings = new SettingsProvider();
        settings.ConnectionStrings["Default"] = "Server=127.0.0.1;Database=none";
        // The program's schedulers (when a test has started it) bear the same names: they are set
        // aside while the file's are built.
        var repository = SchedulerRepository.Instance;
        var program = new[] { "UiPathQuartzScheduler", "UiPathQuartzSchedulerSystem" }.Select(repository.Lookup).Where(s => s != null).ToList();
        program.ForEach(s => repository.Remove(s.SchedulerName));
        try
        {
            File.WriteAllText(path, """
                <?xml version="1.0" encoding="utf-8"?>
                <configuration>
                  <configSections>
                    <section name="quartz" type="System.Configuration.NameValueSectionHandler, System.Configuration.ConfigurationManager" />
                  </configSections>
                  <quartz>
                    <add key="quartz.threadPool.threadCount" value="1" />
                    <add key="quartz.dataSource.default.provider" value="SqlServer" />
                    <add key="quartz.dataSource.default.connectionStringName" value="Default" />
                  </quartz>
                </configuration>
                """);
            var configuration = new FileAbpQuartzConfiguration(settings, path, "node1");

            Assert.Equal("UiPathQuartzScheduler", configuration.Scheduler.SchedulerName);
            Assert.Equal("node1-UiPathQuartzScheduler", configuration.Scheduler.SchedulerInstanceId);
            Assert.Same(configuration.Scheduler, configuration.Scheduler);
            Assert.Equal("node1-UiPathQuartzSchedulerSystem", configuration.SystemScheduler.SchedulerInstanceId);
            await configuration.Scheduler.Shutdown();
            await configuration.SystemScheduler.Shutdown();

            File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration />");
            Assert.Throws<ConfigurationErrorsException>(() => new FileAbpQuartzConfiguration(settings, path).Scheduler);
        }
        finally
        {
            File.Delete(path);
            program.ForEach(repository.Bind);
        }
    }
}

[Collection(Enterprise.Tests.P248.ProgramHost.Collection)]
public class SchedulingModuleTests
{
    [Fact]
    public async Task The_program_registers_the_job_managers_wires_the_listeners_and_starts_both_schedulers()
    {
        var ioc = (await Enterprise.Tests.P248.ProgramHost.AppAsync()).Services;
        var quartz = ioc.GetRequiredService<IUiPathAbpQuartzConfiguration>();

        var recurring = ioc.GetRequiredService<IRecurringJobManager>();
        Assert.IsType<QuartzRecurringJobManager>(recurring);
        Assert.Same(recurring, ioc.GetRequiredService<IBackgroundJobManager>());
        Assert.IsType<QuartzSystemJobsManager>(ioc.GetRequiredService<UiPath.Orchestrator.Core.Interfaces.ISystemJobsManager>());
        Assert.IsType<QuartzCalendarManager>(ioc.GetRequiredService<IQuartzCalendarManager>());

        foreach (var scheduler in new[] { quartz.Scheduler, quartz.SystemScheduler })
        {
            Assert.NotNull(scheduler.ListenerManager.GetTriggerListener("Orchestrator trigger listener"));
        }

        Assert.True(quartz.Scheduler.IsStarted);
        for (var i = 0; i < 500 && !quartz.SystemScheduler.IsStarted; i++)
        {
            await Task.Delay(20);
        }
        Assert.True(quartz.SystemScheduler.IsStarted);
    }
}

public class SchedulingListenerTests
{
    private readonly List<UiProcessSchedule> _schedules = new();
    private readonly ConcurrentQueue<string> _calls = new();

    private (Abp.Domain.Uow.IUnitOfWorkManager, Lazy<UiPath.Orchestrator.Core.Services.ProcessSchedulesManager>) Fixture()
    {
        var handle = Enterprise.Tests.P007.Proxy.Of<Abp.Domain.Uow.IUnitOfWorkCompleteHandle>(call =>
            call.Method.Name == nameof(Abp.Domain.Uow.IUnitOfWorkCompleteHandle.CompleteAsync) ? Task.CompletedTask : null);
        var unitOfWork = Enterprise.Tests.P007.Proxy.Of<Abp.Domain.Uow.IUnitOfWorkManager>(call => handle);
        var repository = Enterprise.Tests.P007.Proxy.Of<UiPath.Orchestrator.Core.Interfaces.Repositories.IUiPathRepository<UiProcessSchedule>>(call =>
        {
            _calls.Enqueue(call.Method.Name);
            return call.Method.Name switch
            {
                "GetQuery" => _schedules.AsQueryable(),
                "GetAsync" => Task.FromResult(_schedules.Single(s => s.Id == (long)call.Arguments[0])),
                "UpdateAsync" => Task.FromResult((UiProcessSchedule)call.Arguments[0]),
                _ => null,
            };
        });
        var jobs = Enterprise.Tests.P007.Proxy.Of<IRecurringJobManager>(call =>
        {
            _calls.Enqueue($"{call.Method.Name}:{call.Arguments[0]}");
            return Task.CompletedTask;
        });
        return (unitOfWork, new Lazy<UiPath.Orchestrator.Core.Services.ProcessSchedulesManager>(() => new(repository, jobs)));
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 500 && !condition(); i++)
        {
            await Task.Delay(20);
        }
    }

    private static ITrigger Trigger(string jobName, string group = "DEFAULT") =>
        TriggerBuilder.Create().ForJob(jobName, group).WithDescription("trigger").StartNow().Build();

    [Fact]
    public async Task AMisfiredScheduleTrigger_RaisesTheWebhookEventAndPublishesAnAlert()
    {
        _schedules.Add(new UiProcessSchedule { Id = 4, Name = "Nightly", TenantId = 2, OrganizationUnitId = 9, ExternalJobKey = "job-4", Release = new UiRelease { Name = "Invoices" } });
        var (unitOfWork, schedules) = Fixture();
        var failed = new ConcurrentQueue<(UiProcessSchedule, string)>();
        var webhooks = Enterprise.Tests.P007.Proxy.Of<UiPath.Orchestrator.Core.Webhooks.ITypedWebhookEvents>(call =>
        {
            failed.Enqueue(((UiProcessSchedule)call.Arguments[0], (string)call.Arguments[1]));
            return null;
        });
        var published = new ConcurrentQueue<object[]>();
        var publisher = Enterprise.Tests.P007.Proxy.Of<Abp.Notifications.INotificationPublisher>(call =>
        {
            published.Enqueue(call.Arguments);
            return Task.CompletedTask;
        });
        var alerts = new Lazy<UiPath.Orchestrator.Core.Services.Alerts.AlertsManager>(() => new(publisher));
        var listener = new TriggerListener(unitOfWork, schedules, alerts, new Lazy<UiPath.Orchestrator.Core.Webhooks.ITypedWebhookEvents>(() => webhooks), NullLogger.Instance);

        await listener.TriggerMisfired(Trigger("job-4"));
        await WaitFor(() => !published.IsEmpty);

        var (schedule, reason) = Assert.Single(failed);
        Assert.Equal(4, schedule.Id);
        Assert.Equal("Trigger misfired", reason);
        var arguments = Assert.Single(published);
        Assert.Equal("BackgroundJob.Execution.Misfired", arguments[0]);
        var data = Assert.IsType<UiPath.Orchestrator.Core.Alerts.Model.BackgroundJobNotificationData>(arguments[1]);
        Assert.Equal("DEFAULT_job-4", data.ExternalJobId);
        Assert.Equal("Invoices", data.ReleaseName);
        Assert.Equal(9L, data["OrganizationUnitId"]);
        Assert.Equal(new int?[] { 2 }, (int?[])arguments[6]);

        await listener.TriggerMisfired(Trigger("SystemJob", "ORCHESTRATOR_INTERNAL"));
        await Task.Delay(100);
        Assert.Single(published);
    }

    [Fact]
    public async Task AFinalizedScheduleTrigger_DisablesTheScheduleAndDeletesItsJob()
    {
        _schedules.Add(new UiProcessSchedule { Id = 5, Enabled = true, ExternalJobKey = "job-5" });
        var (unitOfWork, schedules) = Fixture();
        var listener = new SchedulerListener(unitOfWork, schedules, NullLogger.Instance);

        await listener.TriggerFinalized(Trigger("job-5"));
        await WaitFor(() => _calls.Contains("UpdateAsync"));

        Assert.False(_schedules[0].Enabled);
        Assert.Contains("DeleteRecurringJobAsync:job-5", _calls);
        Assert.Contains("UpdateAsync", _calls);
    }
}
