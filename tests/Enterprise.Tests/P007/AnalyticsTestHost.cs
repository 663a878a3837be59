using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using System.Data.SQLite;
using UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework;
using Abp.MultiTenancy;
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Analytics.Core;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Services.Features;
using UiPath.Orchestrator.Core.Services.Licenses;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.Telemetry.Abstractions;

namespace Enterprise.Tests.P007;

// Test helpers: the analytics module started as the host starts it (ABP bootstrapper, convention
// registration) with its Insights data layer (part 146) over an in-memory SQLite database, the
// other services of the host kept in memory, and a reporting server that keeps cubes in memory.

internal sealed class AnalyticsTestHost : IDisposable
{
    private readonly AbpBootstrapper _bootstrapper;
    private readonly SQLiteConnection _insights;

    public AnalyticsTestHost(Action<AnalyticsTestHost> arrange = null)
    {
        arrange?.Invoke(this);
        var insights = $"FullUri=file:p007-{Guid.NewGuid():N}?mode=memory&cache=shared;BinaryGUID=False";
        _insights = new SQLiteConnection(insights);
        _insights.Open();
        using (var db = new UiPathAnalyticsDbContext(insights))
        {
            P126.OrchestratorDataAccessTests.CreateTables(db);
        }

        _bootstrapper = AbpBootstrapper.Create<UiPathAnalyticsDataModule>(options => options.IocManager = new IocManager());
        var container = _bootstrapper.IocManager.IocContainer;
        container.Register(
            Component.For<ISiSenseClient>().Instance(Server),
            Component.For<ISettingsProvider>().Instance(Proxy.Of<ISettingsProvider>(call => call.Method.Name switch
            {
                nameof(ISettingsProvider.GetAppSettingsValue) => AppSettings.GetValueOrDefault((string)call.Arguments[0]),
                nameof(ISettingsProvider.GetConnectionString) => (string)call.Arguments[0] == "Insights" ? insights : null,
                _ => null,
            })),
            Component.For<IUiSettingManager>().Instance(Proxy.Of<IUiSettingManager>(call => Task.FromResult(
                Settings.TryGetValue((string)call.Arguments[0], out var value) ? value : null))),
            Component.For<IPermissionChecker>().Instance(Proxy.Of<IPermissionChecker>(call => Task.FromResult(
                call.Arguments.Last() is string permission && GrantedPermissions.Contains(permission)))),
            Component.For<ITenantCache>().Instance(Proxy.Of<ITenantCache>(call =>
                new TenantCacheItem { Id = (int)call.Arguments[0], TenancyName = Tenants.Single(t => t.Id == (int)call.Arguments[0]).Name })),
            Component.For<ITenantManager>().Instance(Proxy.Of<ITenantManager>(call =>
                Task.FromResult(Tenants.SingleOrDefault(t => t.Id == (int)call.Arguments[0])))),
            Component.For<IUserManager>().Instance(Proxy.Of<IUserManager>(call =>
                Task.FromResult(Users.SingleOrDefault(u => u.Id == (long)call.Arguments[0])))),
            Component.For<IUiFeatureValueStore>().Instance(Proxy.Of<IUiFeatureValueStore>(call =>
                Task.FromResult<IList<int>>(InsightsTenants))),
            Component.For<IHostLicenseManager>().Instance(Proxy.Of<IHostLicenseManager>(call =>
                Task.FromResult(License))),
            Component.For<ITelemetryProvider>().Instance(Proxy.Of<ITelemetryProvider>(call =>
            {
                Events.Add(((string)call.Arguments[0], (IDictionary<string, string>)call.Arguments[1], (IDictionary<string, double>)call.Arguments[2]));
                return null;
            })),
            Component.For<IAnalyticsProcessNameRepository>().Instance(Proxy.Of<IAnalyticsProcessNameRepository>(call =>
                call.Method.Name == nameof(IAnalyticsProcessNameRepository.GetProcessGroupsAsync) ? Task.FromResult(ProcessGroups) : Task.FromResult(PerProcessTables))),
            Component.For<IAnalyticsQueueNameRepository>().Instance(Proxy.Of<IAnalyticsQueueNameRepository>(call =>
                call.Method.Name == nameof(IAnalyticsQueueNameRepository.GetQueueGroupsAsync) ? Task.FromResult(QueueGroups) : Task.FromResult(PerQueueTables))),
            Component.For<IAnalyticsSettingsRepository>().Instance(Proxy.Of<IAnalyticsSettingsRepository>(call => Task.FromResult(
                AnalyticsSettings.TryGetValue((string)call.Arguments[1], out var value) ? new UiAnalyticsSetting { Value = value } : null))),
            Component.For<IUiPathRepository<UiJobEvent>>().Instance(JobEvents),
            Component.For<IUiPathRepository<UiQueueItemEvent>>().Instance(new ListRepository<UiQueueItemEvent>()),
            Component.For<IUiPathRepository<UiLicenseLog>>().Instance(new ListRepository<UiLicenseLog>()),
            Component.For<IUiPathRepository<UiRobotLicenseLog>>().Instance(new ListRepository<UiRobotLicenseLog>()));
        _bootstrapper.Initialize();
    }

    public InMemoryReportingServer Server { get; } = new InMemoryReportingServer();

    public Dictionary<string, string> AppSettings { get; } = new Dictionary<string, string>
    {
        ["Insights.ModuleEnabled"] = "true",
        ["Insights.TableCreationRetryCount"] = "1",
    };

    public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

    public Dictionary<string, string> AnalyticsSettings { get; } = new Dictionary<string, string>();

    public HashSet<string> GrantedPermissions { get; } = new HashSet<string>();

    public List<UiTenant> Tenants { get; } = new List<UiTenant> { new UiTenant { Id = 1, Name = "Acme" } };

    public List<UiUser> Users { get; } = new List<UiUser>();

    public List<int> InsightsTenants { get; } = new List<int> { 1 };

    public LicenseModel License { get; set; } = new LicenseModel { HostLicensedFeatures = { "ANL" } };

    public List<(string Name, IDictionary<string, string> Properties, IDictionary<string, double> Metrics)> Events { get; } = new();

    public List<UiProcessGroupView> ProcessGroups { get; } = new List<UiProcessGroupView>();

    public List<UiPerProcessTablesView> PerProcessTables { get; } = new List<UiPerProcessTablesView>();

    public List<UiQueueGroupView> QueueGroups { get; } = new List<UiQueueGroupView>();

    public List<UiPerQueueTablesView> PerQueueTables { get; } = new List<UiPerQueueTablesView>();

    /// <summary>
    /// The stored rows of an Insights entity.
    /// </summary>
    public List<T> Rows<T>() where T : class, IEntity<long>
    {
        using var unitOfWork = Resolve<IUnitOfWorkManager>().Begin();
        var rows = Resolve<IUiPathAnalyticsRepository<T>>().GetAllList();
        unitOfWork.Complete();
        return rows;
    }

    public ListRepository<UiJobEvent> JobEvents { get; } = new ListRepository<UiJobEvent>();

    public T Resolve<T>() => _bootstrapper.IocManager.Resolve<T>();

    public IIocManager IocManager => _bootstrapper.IocManager;

    public void Dispose()
    {
        _bootstrapper.Dispose();
        _insights.Dispose();
    }
}

/// <summary>
/// Interface implementations whose every call is answered by one function.
/// </summary>
internal static class Proxy
{
    private static readonly ProxyGenerator Generator = new ProxyGenerator();

    public static T Of<T>(Func<IInvocation, object> answer) where T : class =>
        Generator.CreateInterfaceProxyWithoutTarget<T>(new Answer(answer));

    private sealed class Answer : IInterceptor
    {
        private readonly Func<IInvocation, object> _answer;

        public Answer(Func<IInvocation, object> answer) => _answer = answer;

        public void Intercept(IInvocation invocation) => invocation.ReturnValue = _answer(invocation);
    }
}

internal sealed class ListRepository<T> : AbpRepositoryBase<T, long>, IUiPathAnalyticsRepository<T>, IUiPathRepository<T>
    where T : class, IEntity<long>
{
    public List<T> Rows { get; } = new List<T>();

    public override IQueryable<T> GetAll() => Rows.AsQueryable();

    public override Task<IQueryable<T>> GetAllAsync() => Task.FromResult(GetAll());

    public override T Insert(T entity)
    {
        entity.Id = Rows.Count == 0 ? 1 : Rows.Max(row => row.Id) + 1;
        Rows.Add(entity);
        return entity;
    }

    public override T Update(T entity) => entity;

    public override void Delete(T entity) => Rows.Remove(entity);

    public override void Delete(long id) => Rows.RemoveAll(row => row.Id == id);

    public IQueryable<T> GetQuery(string[] includedPaths = null, bool noTracking = true, bool disableGlobalFilter = false) => GetAll();

    public Task<T> GetAsync(long id, string[] includedPaths, bool noTracking = true) => GetAsync(id);

    public Task<IEnumerable<T>> BulkInsertAsync(IEnumerable<T> entities, BulkInsertOperationOptions options = null)
        => Task.FromResult<IEnumerable<T>>(entities.Select(Insert).ToList());

    public Task BulkUpdateAsync(IEnumerable<T> entities, BulkUpdateOperationOptions options)
    {
        foreach (var entity in entities.ToList())
            Update(entity);
        return Task.CompletedTask;
    }

    public Task BulkSoftDeleteAsync(IEnumerable<T> entities, bool isAudited = true, bool triggerEvents = false)
    {
        foreach (var entity in entities.ToList())
            Delete(entity);
        return Task.CompletedTask;
    }
    public Task BulkDeleteAsync(IEnumerable<T> entities) => BulkSoftDeleteAsync(entities);

    public Task DeleteByTenantIdAsync<TRow, TRowKey>(int tenantId) where TRow : class, IEntity<TRowKey>, Abp.Domain.Entities.IMayHaveTenant => Task.CompletedTask;

    public Task SoftDeleteByTenantIdAsync<TRow, TRowKey>(int tenantId) where TRow : class, IEntity<TRowKey>, Abp.Domain.Entities.IMayHaveTenant, Abp.Domain.Entities.Auditing.IDeletionAudited => Task.CompletedTask;

    public void AttachToCurrentContext<TAttached>(IEnumerable<TAttached> entities) where TAttached : class
    {
    }
}

/// <summary>
/// A reporting server with cubes in memory: added datasets join their cube (their columns get
/// oids), builds are recorded, and the data sources of a server are whatever the test sets.
/// </summary>
internal sealed class InMemoryReportingServer : ISiSenseClient
{
    public List<GetElasticubesResponse> Elasticubes { get; } = new List<GetElasticubesResponse>();

    public Dictionary<string, Elasticube> Cubes { get; } = new Dictionary<string, Elasticube>();

    public Dictionary<string, GetDataSourceResponse[]> DataSources { get; } = new Dictionary<string, GetDataSourceResponse[]>();

    public Dictionary<string, GetBuildLogResponse[]> BuildLogs { get; } = new Dictionary<string, GetBuildLogResponse[]>();

    public List<string> SchemaColumns { get; } = new List<string> { "Id", "Message" };

    public List<AddDatasetToElasticubeRequest> AddedDatasets { get; } = new List<AddDatasetToElasticubeRequest>();

    public List<TableSchemaDetailsConnection> SchemaRequests { get; } = new List<TableSchemaDetailsConnection>();

    public List<(string Cube, string Table, TableBuildBehavior Behavior)> BuildBehaviors { get; } = new();

    public List<string> Builds { get; } = new List<string>();

    public Dictionary<string, string> UserIds { get; } = new Dictionary<string, string>();

    public Dictionary<string, string> GroupIds { get; } = new Dictionary<string, string>();

    public Dictionary<string, string[]> UserGroups { get; } = new Dictionary<string, string[]>();

    public List<string> Calls { get; } = new List<string>();

    public string SharedSecret { get; set; } = "0123456789abcdef0123456789abcdef";

    public void AddCube(string oid, string title, string server, params string[] tables)
    {
        Elasticubes.Add(new GetElasticubesResponse { Oid = oid, Title = title, Server = server });
        Cubes[oid] = new Elasticube
        {
            Oid = oid,
            Title = title,
            Datasets = new[] { new Dataset { Schema = new DatasetSchema { Tables = tables.Select(t => new Table { Name = t, Oid = Guid.NewGuid().ToString(), Columns = new List<Column>() }).ToList() } } },
        };
    }

    public Task<GetElasticubesResponse[]> GetElasticubesAsync() => Task.FromResult(Elasticubes.ToArray());

    public Task<Elasticube> GetElasticubeByOidAsync(string elasticubeOid) => Task.FromResult(Cubes.GetValueOrDefault(elasticubeOid));

    public Task<ConnectionSchemaResponse> GetLiveConnectionSchemaAsync(string provider, string table, string schema, TableSchemaDetailsConnection connection)
    {
        SchemaRequests.Add(connection);
        return Task.FromResult(new ConnectionSchemaResponse
        {
            Columns = SchemaColumns.Select((name, index) => new ConnectorSchemaResponseTableColumn { ColumnName = name, ColumnOrder = index, DbType = 8 }).ToList(),
        });
    }

    public Task<string> AddDatasetToElasticubeAsync(AddDatasetToElasticubeRequest addDatasetRequest)
    {
        AddedDatasets.Add(addDatasetRequest);
        var parameters = addDatasetRequest.Parameters;
        foreach (var column in parameters.Tables.SelectMany(t => t.Columns))
        {
            column.Oid = Guid.NewGuid().ToString();
        }

        var cube = Cubes[parameters.ElasticubeOid];
        cube.Datasets = cube.Datasets.Append(new Dataset { Oid = parameters.SuggestedOid, Schema = new DatasetSchema { Tables = parameters.Tables.Cast<Table>().ToList() } }).ToArray();
        return Task.FromResult(parameters.SuggestedOid);
    }

    public Task SetTableBuildBehaviorAsync(string elasticubeOid, string tableOid, TableBuildBehavior buildBehavior)
    {
        BuildBehaviors.Add((elasticubeOid, tableOid, buildBehavior));
        return Task.CompletedTask;
    }

    public Task<GetDataSourceResponse[]> GetDataSourceAsync(string serverName) =>
        Task.FromResult(DataSources.GetValueOrDefault(serverName) ?? new GetDataSourceResponse[0]);

    public Task BuildElasticubeAsync(string elasticubeOid)
    {
        Builds.Add(elasticubeOid);
        return Task.CompletedTask;
    }

    public Task<GetBuildLogResponse[]> GetBuildLogAsync(string elasticubeOid) => Task.FromResult(BuildLogs.GetValueOrDefault(elasticubeOid));

    public Task<string> GetUserIdAsync(string sisenseUserEmail) => Task.FromResult(UserIds.GetValueOrDefault(sisenseUserEmail));

    public Task<string> GetGroupIdAsync(string sisenseGroupName) => Task.FromResult(GroupIds.GetValueOrDefault(sisenseGroupName));

    public Task EditUserAsync(string sisenseUserId, string sisenseUserEmail, bool hasAnalyticsEditPermission, string cultureName) =>
        Record($"edit {sisenseUserId} {sisenseUserEmail} {hasAnalyticsEditPermission} {cultureName}");

    public Task<string> CreateUserAsync(string sisenseUserEmail, bool hasAnalyticsEditPermission, string cultureName)
    {
        Calls.Add($"create {sisenseUserEmail} {hasAnalyticsEditPermission} {cultureName}");
        UserIds[sisenseUserEmail] = "u-new";
        return Task.FromResult("u-new");
    }

    public Task DeleteUserAsync(string sisenseUserId) => Record($"delete {sisenseUserId}");

    public Task<string[]> GetUserGroups(string sisenseUserId) => Task.FromResult(UserGroups.GetValueOrDefault(sisenseUserId));

    public Task DeleteUserFromGroup(string groupId, string sisenceUserId) => Record($"leave {groupId} {sisenceUserId}");

    public Task AddUserToGroup(string sisenseGroupId, string sisenseUserId) => Record($"join {sisenseGroupId} {sisenseUserId}");

    public Task<string> GetSSOSharedSecretAsync() => Task.FromResult(SharedSecret);

    public Task<CreateGroupResponse[]> CreateGroupsBulkAsync(Dictionary<string, string> namePermissionMap) => throw new NotSupportedException();

    public Task<GetDatasetsResponse[]> GetDatasetsAsync() => throw new NotSupportedException();

    public Task<DatasetConnection> GetConnectionById(string connectionId) => throw new NotSupportedException();

    public Task<string> GetDatasetIdByFullName(string fullName) => throw new NotSupportedException();

    public Task<GetTablesForDatasetResponse[]> GetTablesForDatasetAsync(string datasetId) => throw new NotSupportedException();

    private Task Record(string call)
    {
        Calls.Add(call);
        return Task.CompletedTask;
    }
}
