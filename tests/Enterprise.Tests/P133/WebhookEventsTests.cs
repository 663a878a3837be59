using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Runtime.Caching;
using AutoMapper;
using Enterprise.Tests.P358;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Application.Dto.Events;
using UiPath.Orchestrator.Application.Dto.Jobs;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.Application.Dto.Releases;
using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Webhooks;
using Xunit;

namespace Enterprise.Tests.P133;

public class WebhookEventsTests
{
    private sealed class RecordingBus : IWebhookEventBus
    {
        public List<(IWebhookEvent Event, bool Immediate)> Events { get; } = new();

        public Task TriggerImmediateAsync(IWebhookEvent webhookEvent)
        {
            Events.Add((webhookEvent, true));
            return Task.CompletedTask;
        }

        public Task TriggerAsync(IWebhookEvent webhookEvent)
        {
            Events.Add((webhookEvent, false));
            return Task.CompletedTask;
        }
    }

    private static IMapper Mapper() => new MapperConfiguration(cfg =>
    {
        cfg.CreateMap<UiRelease, ReleaseDto>().ForMember(d => d.Key, o => o.MapFrom(s => s.Key.ToString()));
        cfg.CreateMap<UiJob, JobDto>().ForMember(d => d.Robot, o => o.Ignore());
        cfg.CreateMap<UiQueueDefinition, QueueDefinitionDto>();
        cfg.CreateMap<UiQueueItem, QueueItemDto>()
            .ForMember(d => d.QueueDefinition, o => o.MapFrom(s => s.Metadata))
            .ForMember(d => d.Robot, o => o.Ignore())
            .ForMember(d => d.ReviewerUser, o => o.Ignore())
            .ForMember(d => d.ProcessingException, o => o.Ignore())
            .ForMember(d => d.SpecificContent, o => o.Ignore())
            .ForMember(d => d.Output, o => o.Ignore());
    }).CreateMapper();

    private static SessionData Session(long id, RobotState state) =>
        new SessionData { TenantId = 1, OrganizationUnitId = 5, SessionId = id, RobotId = id * 10, State = state, HostMachineName = "host" + id };

    [Fact]
    public async Task Session_updates_are_sent_per_tenant_and_folder_and_only_for_sessions_whose_state_changed()
    {
        using var host = new CoreTestHost();
        var bus = new RecordingBus();
        var events = new TypedWebhookEvents(bus, host.Resolve<ICacheManager>(), Mapper());

        await events.TriggerSessionUpdatedEventsAsync(new[] { Session(1, RobotState.Available), Session(2, RobotState.Busy) });
        var first = Assert.IsType<SessionEventDto>(Assert.Single(bus.Events).Event);
        Assert.Equal(new long[] { 1, 2 }, first.Sessions.Select(s => s.SessionId));
        Assert.Equal((1, 5L), (first.TenantId, first.OrganizationUnitId.Value));

        await events.TriggerSessionUpdatedEventsAsync(new[] { Session(1, RobotState.Available), Session(2, RobotState.Available) });
        Assert.Equal(2, bus.Events.Count);
        Assert.Equal(new long[] { 2 }, ((SessionEventDto)bus.Events[1].Event).Sessions.Select(s => s.SessionId));

        var json = JObject.Parse(JsonConvert.SerializeObject(bus.Events[1].Event));
        Assert.Equal(20, (long)json["Sessions"][0]["RobotId"]);

        // A session that has just opened raises nothing; unchanged states are sent again without deduplication.
        var opened = Session(3, RobotState.Available);
        opened.IsNew = true;
        await events.TriggerSessionUpdatedEventAsync(opened);
        await events.TriggerSessionUpdatedEventsAsync(new[] { Session(1, RobotState.Available) }, deduplication: false);
        Assert.Equal(3, bus.Events.Count);
    }

    [Fact]
    public void Created_jobs_go_out_in_the_first_job_s_tenant_and_folder_with_their_arguments_as_json_unless_large_data_is_ignored()
    {
        using var host = new CoreTestHost();
        var bus = new RecordingBus();
        var events = new TypedWebhookEvents(bus, host.Resolve<ICacheManager>(), Mapper());
        var release = new UiRelease { Id = 7, Key = Guid.NewGuid(), Name = "Invoices" };
        var jobs = new[]
        {
            new UiJob { Id = 1, TenantId = 2, OrganizationUnitId = 9, Release = release, State = JobState.Pending },
            new UiJob { Id = 2, TenantId = 2, OrganizationUnitId = 9, Release = release, State = JobState.Pending },
        };
        var args = new StartProcessArgs { Release = release, Strategy = StartStrategy.JobsCount, JobsCount = 2, Source = JobSource.Manual };

        Assert.Throws<ArgumentException>(() => events.TriggerJobsCreatedEvent(args, Array.Empty<UiJob>()));
        events.TriggerJobsCreatedEvent(args, jobs);

        var created = Assert.IsType<JobsCreatedEventDto>(Assert.Single(bus.Events).Event);
        Assert.False(bus.Events[0].Immediate);
        Assert.Equal((2, 9L, 7L), (created.TenantId.Value, created.OrganizationUnitId.Value, created.EventSourceId.Value));
        Assert.Equal(release.Key, created.StartInfo.ReleaseKey);

        var mapped = created.Jobs.Select(j => j.Id).ToList();
        Assert.Equal(new long[] { 1, 2 }, mapped);
        Assert.Equal("Invoices", created.Jobs[0].Release.Name);
    }

    [Fact]
    public void Job_and_queue_payloads_keep_their_large_fields_as_raw_json_until_told_to_leave_them_out()
    {
        var job = new UiPath.Orchestrator.Application.Dto.Events.Wrappers.WebhookJobDto(new JobDto { Id = 3, InputArguments = "{\"a\":1}" });
        Assert.Equal(1, (int)JObject.Parse(JsonConvert.SerializeObject(job))["InputArguments"]["a"]);
        job.IgnoreLargeData(true);
        Assert.Equal(JTokenType.Null, JObject.Parse(JsonConvert.SerializeObject(job))["InputArguments"].Type);

        var queue = new QueueDefinitionDto { Id = 4, Name = "q" };
        Assert.Throws<ArgumentException>(() => new QueueItemsAbandonedEventDto(new[]
        {
            new QueueItemDto { Id = 1, QueueDefinitionId = 4, QueueDefinition = queue },
            new QueueItemDto { Id = 2, QueueDefinitionId = 5, QueueDefinition = new QueueDefinitionDto { Id = 5 } },
        }));
    }

    [Fact]
    public void Abandoned_items_raise_one_event_per_queue_and_a_failed_schedule_is_raised_at_once()
    {
        using var host = new CoreTestHost();
        var bus = new RecordingBus();
        var events = new TypedWebhookEvents(bus, host.Resolve<ICacheManager>(), Mapper());
        UiQueueItem Item(long id, long queue) => new UiQueueItem { Id = id, TenantId = 1, QueueDefinitionId = queue, Metadata = new UiQueueDefinition { Id = queue, Name = "q" + queue } };

        events.TriggerQueueItemsAbandoned(new[] { Item(1, 10), Item(2, 20), Item(3, 10) });
        Assert.Equal(new[] { (10L, 2), (20L, 1) }, bus.Events.Select(e => (QueueItemsAbandonedEventDto)e.Event).Select(e => (e.EventSourceId.Value, e.QueueItems.Count())));

        var schedule = new UiProcessSchedule { Id = 6, TenantId = 1, OrganizationUnitId = 3, Name = "nightly", StartStrategy = -1, TimeZoneId = "UTC" };
        events.TriggerScheduleFailedEvent(schedule, "no robots");
        var failed = Assert.IsType<ProcessScheduleFailedEventDto>(bus.Events.Last().Event);
        Assert.True(bus.Events.Last().Immediate);
        Assert.Equal(StartStrategy.All, failed.ProcessSchedule.StartStrategy);
        Assert.Equal("no robots", failed.Reason);
    }

    [Fact]
    public void The_webhooks_configuration_reads_its_limits_and_offers_task_and_suspended_job_events_only_with_their_features()
    {
        IConfiguration Config(params (string, string)[] values) =>
            new ConfigurationBuilder().AddInMemoryCollection(values.Select(v => new KeyValuePair<string, string>(v.Item1, v.Item2))).Build();

        var cfg = new UiPathWebhooksConfig { Enabled = true };
        WebhooksConfig.Configure(cfg, Config(
            ("appSettings:Webhooks.MaxWorkerCount", "4"),
            ("appSettings:Webhooks.Requests.RetryAfter", "10,30;60"),
            ("FeatureOptions:LongRunningEnabled", "true")));

        Assert.Equal(4, cfg.MaxWorkerCount);
        Assert.Equal(new[] { 10.0, 30, 60 }, cfg.RequestLimits.RetryAfter.Select(t => t.TotalSeconds));
        var names = cfg.Registry.Types.Values.ToDictionary(m => m.Name);
        Assert.Contains("job.created", names.Keys);
        Assert.Contains("job.suspended", names.Keys);
        Assert.DoesNotContain("task.created", names.Keys);
        Assert.False(cfg.Registry.Types[typeof(CustomEventDto)].Subscribable);

        var defaults = new UiPathWebhooksConfig { Enabled = true };
        var retries = defaults.RequestLimits.RetryAfter.ToList();
        WebhooksConfig.Configure(defaults, Config(("appSettings:Webhooks.Requests.RetryAfter", "10,x")));
        Assert.Equal(retries, defaults.RequestLimits.RetryAfter);
        Assert.DoesNotContain(defaults.Registry.Types.Values, m => m.Name == "job.suspended");
    }
}
