extern alias Retention105;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Notifications;
using Castle.MicroKernel.Registration;
using EntityFramework.DynamicFilters;
using Enterprise.Tests.P007;
using Enterprise.Tests.P212;
using Enterprise.Tests.P218;
using Microsoft.Extensions.Options;
using Retention105::UiPath.Orchestrator.Retention;
using Retention105::UiPath.Orchestrator.Retention.Abstractions;
using Retention105::UiPath.Orchestrator.Retention.Orchestrator.Retention.Core.Releases.Models;
using Retention105::UiPath.Orchestrator.Retention.Queues;
using Retention105::UiPath.Orchestrator.Retention.Releases;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.Storage;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.Client;

namespace Enterprise.Tests.P105;

// Test helpers: the retention module started as the host starts it, over an EF6 context on SQLite
// in memory (the host's database context implements the retention tables), storage in memory, and
// recording stand-ins for the notification, audit and background-task services of the host.

[DbConfigurationType(typeof(SqliteEf6Configuration))]
public class RetentionTestContext : DbContext, IQueueRetentionTables, IReleaseRetentionTables, IBulkOperationContext
{
    static RetentionTestContext() => System.Data.Entity.Database.SetInitializer<RetentionTestContext>(null);

    public RetentionTestContext(SQLiteConnection connection)
        : base(connection, false)
    {
        // The folder and tenant filters that other tests' contexts declare are process-wide; the
        // host's unit of work decides them, and this test's tables take none.
        this.DisableAllFilters();
    }

    public DbSet<UiQueueRetentionSetting> QueueRetentionSettings { get; set; }
    public DbSet<UiReleaseRetentionSetting> ReleaseRetentionSettings { get; set; }
    public DbSet<UiQueueDefinition> QueueDefinitions { get; set; }
    public DbSet<UiRelease> Releases { get; set; }
    public DbSet<UiBucket> Buckets { get; set; }
    public DbSet<UiArchivableQueueItem> ArchivableQueueItems { get; set; }
    public DbSet<UiDeletableQueueItem> DeletableQueueItems { get; set; }
    public DbSet<UiArchivableJob> ArchivableJobs { get; set; }
    public DbSet<UiDeletableJob> DeletableJobs { get; set; }

    public System.Data.Entity.Database BackingDatabase => Database;
    public IBulkOperationContext BulkOperations => this;
    public Abp.Runtime.Session.IAbpSession AbpSession => null;
    public void TriggerEntityChangeEvents(Abp.Events.Bus.Entities.EntityChangeReport changeReport) { }

    public void CreateTables()
    {
        var sets = ((IObjectContextAdapter)this).ObjectContext.MetadataWorkspace.GetItems<EntityContainer>(DataSpace.SSpace).SelectMany(c => c.EntitySets);
        foreach (var set in sets)
        {
            var columns = set.ElementType.Properties.Select(p => $"[{p.Name}] {p.TypeName}"
                + (set.ElementType.KeyMembers.Contains(p) ? (p.IsStoreGeneratedIdentity ? " PRIMARY KEY AUTOINCREMENT" : " PRIMARY KEY") : "")
                + (p.Nullable ? "" : " NOT NULL"));
            Database.ExecuteSqlCommand($"CREATE TABLE [{set.Table}] ({string.Join(", ", columns)})");
        }
    }
}

/// <summary>
/// The host's unit of work over the one test context: completing it saves the context.
/// </summary>
public sealed class ContextUnitOfWork : UnitOfWorkBase
{
    private readonly RetentionTestContext _context;

    public ContextUnitOfWork(RetentionTestContext context, IConnectionStringResolver resolver, IUnitOfWorkDefaultOptions defaultOptions, IUnitOfWorkFilterExecuter filterExecuter)
        : base(resolver, defaultOptions, filterExecuter)
    {
        _context = context;
    }

    public override void SaveChanges() => _context.SaveChanges();
    public override Task SaveChangesAsync() => _context.SaveChangesAsync();
    protected override void CompleteUow() => SaveChanges();
    protected override Task CompleteUowAsync() => SaveChangesAsync();
    protected override void DisposeUow() { }
}

public sealed class FixedOptionsMonitor<T> : IOptionsMonitor<T> where T : class, new()
{
    public T CurrentValue { get; } = new T();
    public T Get(string name) => CurrentValue;
    public IDisposable OnChange(Action<T, string> listener) => null;
}

public sealed class Features : IUiFeatureChecker
{
    public Dictionary<string, bool> Enabled { get; } = new();
    public Dictionary<string, int> Values { get; } = new();
    public Task<bool> IsApplicationFeatureEnabledAsync(string featureName) => Task.FromResult(Enabled.GetValueOrDefault(featureName));
    public Task<bool> IsEnabledAsync(string featureName) => IsApplicationFeatureEnabledAsync(featureName);
    public Task<int> GetApplicationFeatureValueAsync(string featureName) => Task.FromResult(Values.GetValueOrDefault(featureName));
}

public sealed class RecordingAuditor : IAuditorProvider
{
    public List<AuditorEntry> Entries { get; } = new();
    public IAuditor Current { get; set; }

    public RecordingAuditor() => Current = Proxy.Of<IAuditor>(call =>
    {
        if (call.Method.Name == nameof(IAuditor.InsertEntry)) Entries.Add((AuditorEntry)call.Arguments[0]);
        return null;
    });
}

public sealed class RecordingNotifications
{
    public List<(string Name, NotificationData Data, int?[] Tenants)> Published { get; } = new();

    public INotificationPublisher Publisher => Proxy.Of<INotificationPublisher>(call =>
    {
        Published.Add(((string)call.Arguments[0], (NotificationData)call.Arguments[1], (int?[])call.Arguments[6]));
        return Task.CompletedTask;
    });
}

[DependsOn(typeof(UiPathRetentionModule))]
public class RetentionTestModule : AbpModule
{
}

internal sealed class RetentionTestHost : IDisposable
{
    private readonly AbpBootstrapper _bootstrapper;
    private readonly SQLiteConnection _connection = new("Data Source=:memory:");

    public RetentionTestHost()
    {
        _connection.Open();
        Context = new RetentionTestContext(_connection);
        Context.CreateTables();
        Storage.CreateBucketAsync(new StorageBucket("tenant1"));

        _bootstrapper = AbpBootstrapper.Create<RetentionTestModule>(options => options.IocManager = new IocManager());
        _bootstrapper.IocManager.IocContainer.Register(
            Component.For<RetentionTestContext, IQueueRetentionTables, IReleaseRetentionTables>().Instance(Context),
            Component.For<IUnitOfWork>().ImplementedBy<ContextUnitOfWork>().LifestyleTransient().IsDefault(),
            Component.For(typeof(IOptionsMonitor<>)).ImplementedBy(typeof(FixedOptionsMonitor<>)).LifestyleSingleton(),
            Component.For<IUiFeatureChecker>().Instance(Features),
            Component.For<IAuditorProvider>().Instance(Audit),
            Component.For<INotificationPublisher>().Instance(Notifications.Publisher).IsDefault(),
            Component.For<ITenantCache>().Instance(Proxy.Of<ITenantCache>(call => new TenantCacheItem { Id = (int)call.Arguments[0], TenancyName = "tenant" + call.Arguments[0] })),
            Component.For<IStorageManager>().Instance(new StorageManager(Storage)),
            Component.For<IOrganizationUnitCache>().Instance(Proxy.Of<IOrganizationUnitCache>(call =>
                Task.FromResult(((IEnumerable<long>)call.Arguments[0]).Select(id => new OrganizationUnitCacheItem { Id = id, FullyQualifiedName = "Shared/Finance" })))),
            Component.For<IDataProtectionService>().Instance(Proxy.Of<IDataProtectionService>(call => Task.FromResult("plain:" + call.Arguments[0]))),
            Component.For<IUiBackgroundTaskService<UiRetentionBackgroundTask>>().Instance(Proxy.Of<IUiBackgroundTaskService<UiRetentionBackgroundTask>>(call =>
            {
                Enqueued.Add((call.GenericArguments?.FirstOrDefault(), call.Arguments[0], (BackgroundTaskOptions)call.Arguments[1]));
                return Task.FromResult<IBackgroundTaskInfo>(null);
            })),
            Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance));
        _bootstrapper.Initialize();
    }

    public RetentionTestContext Context { get; }
    public MemoryObjects Storage { get; } = new();
    public Features Features { get; } = new();
    public RecordingAuditor Audit { get; } = new();
    public RecordingNotifications Notifications { get; } = new();
    public List<(Type Handler, object Args, BackgroundTaskOptions Options)> Enqueued { get; } = new();

    public T Resolve<T>() => _bootstrapper.IocManager.Resolve<T>();

    public T Options<T>() where T : class, new() => Resolve<IOptionsMonitor<T>>().CurrentValue;

    /// <summary>
    /// Runs the action as a background task whose lease the store extends while
    /// <paramref name="leases"/> lasts.
    /// </summary>
    public static async Task<T> InTaskAsync<T>(Func<Task<T>> action, int leases = int.MaxValue)
    {
        var store = Proxy.Of<IBackgroundTaskQueueStore>(call => Task.FromResult(leases-- > 0));
        using var context = new BackgroundTaskExecutionContext(null, store);
        return await action();
    }

    public void Dispose()
    {
        _bootstrapper.Dispose();
        Context.Dispose();
        _connection.Dispose();
    }
}
