using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;

namespace Enterprise.Tests.P091;

// Test helpers: the services that the hosting program registers for these parts, with in-memory
// stand-ins where the program's own implementations live in parts outside the build.

internal static class TmhTestServices
{
    /// <summary>
    /// The registrations the services of these parts resolve, as the program joins them.
    /// </summary>
    public static IServiceCollection Create(Action<IMapperConfigurationExpression> mapping = null)
    {
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IOperationContextAccessor, OperationContextAccessor>()
            .AddSingleton<ISimpleServiceBus>(SimpleServiceBusImpl.CreateSimpleServiceBus())
            .AddSingleton(new MapperConfiguration(mc => mapping?.Invoke(mc)).CreateMapper())
            .AddSingleton<IUnitOfWorkProvider>(new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy()))
            .AddSingleton<IProjectStatusProvider, NoDeletedProjects>()
            .AddSingleton<IContextPropertiesProvider, OperationContextProperties>()
            .AddSingleton<ISynchronizerFactory, SemaphoreSlimSynchronizerFactory>()
            .AddTransient(typeof(IDbContextProvider<>), typeof(DbContextProvider<>))
            .AddTransient(typeof(IServiceUtilities<>), typeof(ServiceUtilities<>));
        return services;
    }

    /// <summary>
    /// The current tenant and its filter switch come from the operation context.
    /// </summary>
    private sealed class OperationContextProperties(IOperationContextAccessor accessor) : IContextPropertiesProvider
    {
        public bool TenantFilterDisabled => accessor.OperationContext.TenantFilterDisabled;
        public bool ProjectFilterDisabled => false;
        public bool SoftDeleteFilterDisabled => false;
        public Guid? GetCurrentTenantKey() => accessor.OperationContext.TenantKey;
        public Guid? GetCurrentProjectId() => null;
        public Guid GetDefaultTenantKey() => Guid.Empty;
    }

    private sealed class NoDeletedProjects : IProjectStatusProvider
    {
        public ValueTask<bool> IsProjectDeleted(Guid projectId) => ValueTask.FromResult(false);
        public ValueTask<bool> IsAuthorizationEnabled(Guid projectId) => ValueTask.FromResult(false);
    }
}

/// <summary>
/// Tenants known by id, as the tenant service of the program answers them.
/// </summary>
internal sealed class TestTenantInfoService : ITenantInfoService
{
    public Dictionary<Guid, TenantDto> Tenants { get; } = new();

    public Task<TenantDto> GetByIdAsync(Guid tenantId) => Task.FromResult(Tenants.GetValueOrDefault(tenantId));
    public Task<bool> CheckTenantExistsAsync(Guid tenantId) => Task.FromResult(Tenants.ContainsKey(tenantId));
    public Task<IList<TenantDto>> GetAllTenantsAsync() => Task.FromResult<IList<TenantDto>>(new List<TenantDto>(Tenants.Values));
    public Task<bool> IsTenantSoftDeletedAsync(Guid tenantId) => Task.FromResult(false);
}

/// <summary>
/// Gives each task execution the program's services, as the hosting registration does.
/// </summary>
internal sealed class TaskServicesContextFactory(IServiceProvider taskServices) : IBackgroundTaskExecutionContextFactory
{
    public BackgroundTaskExecutionContext Create(IBackgroundTaskInfo taskInfo, IBackgroundTaskQueueStore queueStore, CancellationToken ct) =>
        new Context(taskInfo, queueStore, taskServices, ct);

    private sealed class Context(IBackgroundTaskInfo taskInfo, IBackgroundTaskQueueStore queueStore, IServiceProvider taskServices, CancellationToken ct)
        : BackgroundTaskExecutionContext(taskInfo, queueStore, ct)
    {
        public override IServiceProvider TaskServices => taskServices;
    }
}

internal sealed class CronSchedulerFactory : ISchedulerFactory
{
    public Type GetSchedulerType(string scheduleType, bool throwNotRegistered = true) =>
        scheduleType == CronScheduleOptions.SchedulerWellKnownName ? typeof(CronScheduler) : null;

    public IScheduler Create(string scheduleType) => new CronScheduler();
}

internal sealed class InMemoryScheduleStore : IBackgroundTaskScheduleStore
{
    public Dictionary<Guid, IScheduleInfo> Schedules { get; } = new();
    public int Updates { get; private set; }

    public Task<IScheduleInfo> GetAsync(Guid scheduleId, bool locked = false, CancellationToken ct = default) =>
        Task.FromResult(Schedules.GetValueOrDefault(scheduleId));

    public Task<Guid> CreateAsync(IScheduleInfo schedule, CancellationToken ct = default)
    {
        var id = schedule.Id == Guid.Empty ? Guid.NewGuid() : schedule.Id;
        Schedules.Add(id, schedule);
        return Task.FromResult(id);
    }

    public Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default)
    {
        Updates++;
        Schedules[schedule.Id] = schedule;
        return Task.FromResult(schedule);
    }

    public Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> SetNonConcurrentExecutingAsync(Guid scheduleId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> SetNonConcurrentCompletedAsync(Guid scheduleId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> ScheduleExistsAsync(Guid scheduleId, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<bool> AcquireLockAsync(Guid scheduleId, CancellationToken ct = default) => throw new NotSupportedException();
}
