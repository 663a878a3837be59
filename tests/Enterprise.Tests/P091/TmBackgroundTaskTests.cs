using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P344;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.Scheduler.Core.Schedules.Services;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Xunit;

namespace Enterprise.Tests.P091;

public class CleanupArgs
{
    public int KeepDays { get; set; }
}

[BackgroundTaskHandler("P091.Cleanup")]
public class CleanupHandler : IBackgroundTaskHandler<CleanupArgs>
{
    public List<int> Runs { get; } = new();

    public Task<BackgroundTaskResult> ExecuteAsync(CleanupArgs args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        Runs.Add(args.KeepDays);
        return Task.FromResult(BackgroundTaskResult.Ok);
    }
}

/// <summary>
/// Records the operation context each task runs in.
/// </summary>
[BackgroundTaskHandler("P091.DeleteStorage")]
public class DeleteStorageHandler(IOperationContextAccessor accessor) : IBackgroundTaskHandler<StorageLocationDeleteBackgroundTaskArgs>
{
    public List<(string Key, Guid? Tenant, string TenantName, string AccountName, Guid CorrelationId)> Runs { get; } = new();

    public Task<BackgroundTaskResult> ExecuteAsync(StorageLocationDeleteBackgroundTaskArgs args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        var context = accessor.OperationContext;
        Runs.Add((args.Locations.Single().Key, context.TenantKey, context.TenantName, context.AccountName, context.CorrelationId));
        return Task.FromResult(BackgroundTaskResult.Ok);
    }
}

[BackgroundTaskHandler("P091.Migrate")]
public class MigrateHandler : IBackgroundTaskHandler<TenantMigrationMaintenanceBackgroundTaskArgs>
{
    public List<Guid> Tenants { get; } = new();

    public Task<BackgroundTaskResult> ExecuteAsync(TenantMigrationMaintenanceBackgroundTaskArgs args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        Tenants.Add(args.TenantId);
        return Task.FromResult(BackgroundTaskResult.Ok);
    }
}

public class TmBackgroundTaskTests
{
    private readonly BackgroundTaskQueueConfig _config = new() { QueueName = "T" };

    private (InMemoryQueueStore<T> Store, TmBackgroundTaskService<T> Service) TaskService<T>(IServiceProvider provider,
        IBackgroundTaskHandler handler, IBackgroundTaskExecutionFilter filter = null, bool enabled = true)
        where T : BackgroundTaskInfo<Guid?, Guid?>, new()
    {
        var store = new InMemoryQueueStore<T>(_config);
        var unitOfWorkProvider = provider.GetRequiredService<IUnitOfWorkProvider>();
        var services = new BackgroundTaskServices(new TestHandlerFactory().Add(handler), unitOfWorkProvider,
            new TaskServicesContextFactory(provider), executionFilter: filter, schedulerFactory: new CronSchedulerFactory(),
            unitOfWorkExecutionStrategy: new DefaultUnitOfWorkExecutionStrategy(unitOfWorkProvider));
        var runner = new TmBackgroundTaskRunnerService<T>(store, services, provider.GetRequiredService<IOperationContextAccessor>());
        var configuration = new ServiceCollection().Configure<BasicConfiguration>(c => c.EnableBackgroundTasks = enabled)
            .BuildServiceProvider().GetRequiredService<IOptionsMonitor<BasicConfiguration>>();
        return (store, new TmBackgroundTaskService<T>(store, runner, services, configuration));
    }

    private static IServiceCollection WithTenants(IServiceCollection services, params TenantDto[] tenants)
    {
        var tenantService = new TestTenantInfoService();
        foreach (var tenant in tenants)
        {
            tenantService.Tenants[tenant.Id] = tenant;
        }
        return services.AddSingleton<IServiceProxy<ITenantInfoService>>(new ServiceProxy<ITenantInfoService>(tenantService));
    }

    /// <summary>
    /// A task queued during a tenant's request carries that tenant and correlation, and runs under an
    /// operation context rebuilt from the tenant service; the caller's context comes back afterwards.
    /// </summary>
    [Fact]
    public async Task Attachment_task_queued_in_a_tenant_request_runs_under_that_tenant()
    {
        var tenantId = Guid.NewGuid();
        var correlationId = Guid.NewGuid();
        var provider = WithTenants(TmhTestServices.Create(), new TenantDto(tenantId, "acme", Guid.NewGuid(), "acme-account")).BuildServiceProvider();
        var accessor = provider.GetRequiredService<IOperationContextAccessor>();
        var handler = new DeleteStorageHandler(accessor);
        var (store, service) = TaskService<AttachmentBackgroundTask>(provider, handler);

        IBackgroundTaskInfo task;
        using (accessor.SetScoped(context => context.WithTenant(tenantId, "acme").WithCorrelationId(correlationId)))
        {
            task = await service.EnqueueAsync<DeleteStorageHandler>(
                new StorageLocationDeleteBackgroundTaskArgs { Locations = new[] { new StorageLocation { Key = "attachments/1.png" } } },
                new BackgroundTaskOptions().WithContext(accessor).AsLocked(_config.ServiceInstanceID));
        }

        var result = await service.ExecuteAsync(task);

        Assert.True(result.IsCompletedSuccessfully);
        Assert.Equal((tenantId, BackgroundTaskStatus.Successful), (store.Tasks.Single().TenantId, store.Tasks.Single().Status));
        Assert.Equal(("attachments/1.png", (Guid?)tenantId, "acme", "acme-account", correlationId), handler.Runs.Single());
        Assert.Null(accessor.OperationContext.TenantKey);
    }

    [Fact]
    public async Task Task_service_does_not_start_while_background_tasks_are_disabled()
    {
        var (_, service) = TaskService<CoreBackgroundTask>(TmhTestServices.Create().BuildServiceProvider(), new CleanupHandler(), enabled: false);

        await service.StartAsync();

        Assert.False(service.IsRunning);
    }

    /// <summary>
    /// The well-known cron schedule is created on the first start and queues its task, which runs; a
    /// start with the same settings leaves it alone, and a changed cron expression updates it.
    /// </summary>
    [Fact]
    public async Task Well_known_schedule_is_created_once_its_task_runs_and_a_changed_cron_updates_it()
    {
        var provider = TmhTestServices.Create().BuildServiceProvider();
        var handler = new CleanupHandler();
        var (store, taskService) = TaskService<CoreBackgroundTask>(provider, handler);
        var scheduleStore = new InMemoryScheduleStore();
        var scheduleService = new BackgroundTaskScheduleService<CoreBackgroundTask, CoreBackgroundSchedule>(taskService, scheduleStore, taskService.Services);
        var scheduleId = Guid.NewGuid();
        Task Start(string cron) =>
            new BackgroundTaskScheduleInitializer<CleanupHandler, CleanupArgs, CoreBackgroundTask, CoreBackgroundSchedule>(scheduleService,
                provider.GetRequiredService<ISynchronizerFactory>(),
                provider.GetRequiredService<IServiceUtilities<BackgroundTaskScheduleInitializer<CleanupHandler, CleanupArgs, CoreBackgroundTask, CoreBackgroundSchedule>>>(),
                new BackgroundTaskScheduleInitializerProperties<CleanupArgs>
                {
                    ScheduleWellKnownId = scheduleId, ScheduleWellKnownName = "P091 cleanup", ScheduleCronExpression = cron, ScheduleArgs = new CleanupArgs { KeepDays = 30 },
                    TaskExecutionTimeoutInMinutes = 15
                }).InitializeAsync(default);

        await Start("0 0 3 * * ?");
        await Start("0 0 3 * * ?");

        var schedule = scheduleStore.Schedules[scheduleId];
        Assert.Equal(("P091 cleanup", 0), (schedule.Name, scheduleStore.Updates));
        var task = store.Tasks.Single();
        Assert.Equal((scheduleId, 3), (task.ScheduleId, task.ScheduledTime.Hour));

        task.Status = BackgroundTaskStatus.Acquired;
        task.AcquiredBy = _config.ServiceInstanceID;
        Assert.True((await taskService.ExecuteAsync(task)).IsCompletedSuccessfully);
        Assert.Equal(new[] { 30 }, handler.Runs);

        await Start("0 0 4 * * ?");

        Assert.Equal(1, scheduleStore.Updates);
        var configuration = SerializationHelper.Deserialize<CronScheduleConfig>(scheduleStore.Schedules[scheduleId].Configuration);
        Assert.Equal(("0 0 4 * * ?", (TimeSpan?)TimeSpan.FromMinutes(15)), (configuration.CronExpression, configuration.Timeout));
    }

    /// <summary>
    /// After a refresh of the maintenance state, a task of a tenant in maintenance is handed back
    /// to the queue unrun while other tenants' tasks run; maintenance of the whole application turns
    /// the task service off.
    /// </summary>
    [Fact]
    public async Task Maintenance_state_holds_back_tasks_of_tenants_in_maintenance()
    {
        var inMaintenance = Guid.NewGuid();
        var other = Guid.NewGuid();
        var states = new List<MaintenanceTenantInfo> { new() { TenantId = inMaintenance, State = MaintenanceState.Draining } };
        var provider = WithTenants(TmhTestServices.Create(), new TenantDto(inMaintenance, "a", null, null), new TenantDto(other, "b", null, null))
            .AddSingleton<IServiceProxy<IMaintenanceQueryService>>(new ServiceProxy<IMaintenanceQueryService>(new MaintenanceQuery(states)))
            .AddSingleton<IMaintenanceStateCache, MaintenanceStateCache>()
            .AddSingleton<IMaintenanceAwareBackgroundTaskExecutionFilter, MaintenanceBackgroundTaskExecutionFilter>()
            .BuildServiceProvider();
        var cache = provider.GetRequiredService<IMaintenanceStateCache>();
        var filter = provider.GetRequiredService<IMaintenanceAwareBackgroundTaskExecutionFilter>();
        var handler = new MigrateHandler();
        var (store, service) = TaskService<TenantMigrationBackgroundTask>(provider, handler, filter);
        Task<IBackgroundTaskInfo> Enqueue(Guid tenantId) => service.EnqueueAsync<MigrateHandler>(new TenantMigrationMaintenanceBackgroundTaskArgs { TenantId = tenantId },
            new BackgroundTaskOptions { TenantId = tenantId }.AsLocked(_config.ServiceInstanceID));

        await cache.RefreshAsync();
        var heldBack = await Enqueue(inMaintenance);
        await service.ExecuteAsync(heldBack);
        await service.ExecuteAsync(await Enqueue(other));

        Assert.Equal(new[] { other }, handler.Tenants);
        Assert.Equal(BackgroundTaskStatus.Ready, store.Tasks.Single(t => t.Id == heldBack.Id).Status);
        Assert.True(await filter.IsServiceEnabledAsync(null));

        states.Add(new MaintenanceTenantInfo { TenantId = Guid.Empty, State = MaintenanceState.Suspended });
        await cache.RefreshAsync();

        Assert.True(cache.IsApplicationInMaintenance());
        Assert.False(await filter.IsServiceEnabledAsync(null));
    }

    private sealed class MaintenanceQuery(List<MaintenanceTenantInfo> states) : IMaintenanceQueryService
    {
        public Task<List<MaintenanceTenantInfo>> GetAllAsync() => Task.FromResult(states.ToList());
    }
}
