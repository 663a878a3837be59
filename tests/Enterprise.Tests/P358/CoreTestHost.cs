using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Modules;
using Abp.MultiTenancy;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.EntityFramework;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using Enterprise.Tests.P126;
using System.Data.SQLite;
using Abp.Domain.Uow;

namespace Enterprise.Tests.P358;

// Test helpers: the core module started as the host starts it (ABP bootstrapper, the core's
// conventional registrations) with the data layer's module (part 126) over an in-memory SQLite
// database that lives as long as the host (the context's SQLite form, which leaves out the SQL
// Server row version).

[DependsOn(typeof(UiPathDataModule))]
public class CoreTestModule : AbpModule
{
    public override void PreInitialize() => Configuration.Settings.Providers.Add<TestSettingProvider>();

    public override void Initialize() => IocManager.Register<TestSettingProvider>();
}

public class TestSettingProvider : SettingProvider
{
    public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context) => new[]
    {
        new SettingDefinition("Alerts.Email.Enabled", "false", scopes: SettingScopes.Application | SettingScopes.Tenant | SettingScopes.User),
        new SettingDefinition("Jobs.MaxRetries", "3", scopes: SettingScopes.Application | SettingScopes.Tenant),
    };
}

internal sealed class CoreTestHost : IDisposable
{
    private readonly AbpBootstrapper _bootstrapper;
    private readonly SQLiteConnection _database;

    public CoreTestHost(Action<IIocManager> register = null, Type startupModule = null)
    {
        // Keys kept as text: the SQLite provider binds a query's key parameter as text.
        var connectionString = $"FullUri=file:p358-{Guid.NewGuid():N}?mode=memory&cache=shared;BinaryGUID=False";
        _database = new SQLiteConnection(connectionString);
        _database.Open();
        using (var db = new SqliteOrchestratorContext(connectionString))
        {
            OrchestratorDataAccessTests.CreateTables(db);
        }

        var settings = new P126.SettingsProvider();
        settings.ConnectionStrings["Default"] = connectionString;
        _bootstrapper = AbpBootstrapper.Create(startupModule ?? typeof(CoreTestModule), options => options.IocManager = new IocManager());
        _bootstrapper.IocManager.IocContainer.Register(
            Component.For<ISettingsProvider>().Instance(settings),
            Component.For<UiPathDbContext>().ImplementedBy<SqliteOrchestratorContext>().LifestyleTransient(),
            Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance));
        register?.Invoke(_bootstrapper.IocManager);
        _bootstrapper.Initialize();
    }

    /// <summary>
    /// Runs the work in a unit of work of the host that sees every tenant's rows.
    /// </summary>
    public T InUnitOfWork<T>(Func<T> work)
    {
        var unitOfWorkManager = Resolve<IUnitOfWorkManager>();
        using var unitOfWork = unitOfWorkManager.Begin();
        using var allTenants = unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant);
        var result = work();
        unitOfWork.Complete();
        return result;
    }

    /// <summary>
    /// Runs the work in a unit of work of the tenant (null: the host), as a request of its session would.
    /// </summary>
    public async Task<T> InTenantAsync<T>(int? tenantId, Func<Task<T>> work)
    {
        var unitOfWorkManager = Resolve<IUnitOfWorkManager>();
        using var unitOfWork = unitOfWorkManager.Begin();
        using var tenant = unitOfWorkManager.Current.SetTenantId(tenantId);
        var result = await work();
        await unitOfWork.CompleteAsync();
        return result;
    }

    public void Add<TEntity, TKey>(params TEntity[] rows) where TEntity : class, IEntity<TKey>
        => InUnitOfWork(() => rows.Select(Resolve<IRepository<TEntity, TKey>>().Insert).ToList());

    public List<Setting> StoredSettings() => InUnitOfWork(() => Resolve<IRepository<Setting, long>>().GetAllList());

    public T Resolve<T>() => _bootstrapper.IocManager.Resolve<T>();

    public void Dispose()
    {
        _bootstrapper.Dispose();
        _database.Dispose();
    }
}

/// <summary>
/// Rows kept in a list; ids are given in order.
/// </summary>
internal class MemoryRepository<T, TKey> : AbpRepositoryBase<T, TKey>, IUiPathRepository<T, TKey>
    where T : class, IEntity<TKey>
{
    public List<T> Rows { get; } = new List<T>();

    public override IQueryable<T> GetAll() => Rows.AsQueryable();

    public override Task<IQueryable<T>> GetAllAsync() => Task.FromResult(GetAll());

    public override T Insert(T entity)
    {
        if (typeof(TKey) == typeof(long) || typeof(TKey) == typeof(int))
        {
            entity.Id = (TKey)Convert.ChangeType(Rows.Count + 1, typeof(TKey));
        }

        Rows.Add(entity);
        return entity;
    }

    public override T Update(T entity) => entity;

    public override void Delete(T entity) => Rows.Remove(entity);

    public override void Delete(TKey id) => Rows.RemoveAll(row => EqualityComparer<TKey>.Default.Equals(row.Id, id));

    public IQueryable<T> GetQuery(string[] includedPaths = null, bool noTracking = true, bool disableGlobalFilter = false) => GetAll();

    public Task<T> GetAsync(TKey id, string[] includedPaths, bool noTracking = true) => GetAsync(id);

    /// <summary>
    /// Makes bulk inserts fail, as a broken connection would.
    /// </summary>
    public bool BulkInsertFails { get; set; }

    public Task<IEnumerable<T>> BulkInsertAsync(IEnumerable<T> entities, BulkInsertOperationOptions options = null)
        => BulkInsertFails ? throw new InvalidOperationException("The bulk insert failed.") : Task.FromResult<IEnumerable<T>>(entities.Select(Insert).ToList());

    public Task BulkUpdateAsync(IEnumerable<T> entities, BulkUpdateOperationOptions options)
    {
        foreach (var entity in entities) Update(entity);
        return Task.CompletedTask;
    }

    public Task BulkSoftDeleteAsync(IEnumerable<T> entities, bool isAudited = true, bool triggerEvents = false)
    {
        foreach (var entity in entities.ToList())
        {
            Delete(entity);
        }

        return Task.CompletedTask;
    }

    public Task BulkDeleteAsync(IEnumerable<T> entities)
    {
        foreach (var entity in entities.ToList())
        {
            Delete(entity);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The tenant-wide deletes asked for: the entity type, the tenant and whether it was soft.
    /// </summary>
    public List<(Type Type, int TenantId, bool Soft)> TenantDeletes { get; } = new List<(Type, int, bool)>();

    public Task DeleteByTenantIdAsync<TRow, TRowKey>(int tenantId) where TRow : class, IEntity<TRowKey>, Abp.Domain.Entities.IMayHaveTenant
    {
        TenantDeletes.Add((typeof(TRow), tenantId, false));
        return Task.CompletedTask;
    }

    public Task SoftDeleteByTenantIdAsync<TRow, TRowKey>(int tenantId) where TRow : class, IEntity<TRowKey>, Abp.Domain.Entities.IMayHaveTenant, Abp.Domain.Entities.Auditing.IDeletionAudited
    {
        TenantDeletes.Add((typeof(TRow), tenantId, true));
        return Task.CompletedTask;
    }

    public void AttachToCurrentContext<TAttached>(IEnumerable<TAttached> entities) where TAttached : class
    {
    }
}

internal sealed class MemoryRepository<T> : MemoryRepository<T, long>, IUiPathRepository<T>
    where T : class, IEntity<long>
{
}

internal sealed class MemorySettingRepository : MemoryRepository<Setting, long>, IUiSettingRepository
{
    public Task<IDictionary<long, string>> GetSettingForUsersAsync(string name, int? tenantId, ICollection<long> userIds)
        => Task.FromResult<IDictionary<long, string>>(Rows
            .Where(s => s.Name == name && s.TenantId == tenantId && s.UserId.HasValue && userIds.Contains(s.UserId.Value))
            .ToDictionary(s => s.UserId.Value, s => s.Value));

    public Task<IReadOnlyDictionary<int, string>> GetSettingPerTenantAsync(string name)
        => Task.FromResult<IReadOnlyDictionary<int, string>>(Rows
            .Where(s => s.Name == name && s.TenantId.HasValue && s.UserId == null)
            .ToDictionary(s => s.TenantId.Value, s => s.Value));

    public Task<IReadOnlyDictionary<UserIdentifier, string>> GetSettingPerUserAsync(string name)
        => Task.FromResult<IReadOnlyDictionary<UserIdentifier, string>>(Rows
            .Where(s => s.Name == name && s.UserId.HasValue)
            .ToDictionary(s => new UserIdentifier(s.TenantId, s.UserId.Value), s => s.Value));
}

/// <summary>
/// Answers every request with one function and keeps the requests (with their bodies).
/// </summary>
internal sealed class RecordingHandler : DelegatingHandler
{
    private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

    public RecordingHandler(Func<HttpRequestMessage, HttpResponseMessage> answer = null)
        => _answer = answer ?? (_ => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{}") });

    public List<(HttpMethod Method, string Path, string Body)> Requests { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add((request.Method, request.RequestUri.PathAndQuery, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
        return _answer(request);
    }
}
