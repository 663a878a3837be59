using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using Abp.Modules;
using Abp.Threading;
using System.Data.SQLite;
using UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework;
using Abp.MultiTenancy;
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Services.Features;
using UiPath.Orchestrator.Core.Services.Licenses;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.DataAccess.EntityFramework;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Telemetry.Abstractions;

namespace Enterprise.Tests.P007;

// Test helpers: the analytics module started as the host starts it (ABP bootstrapper, convention
// registration) with its Insights data layer (part 146) over an in-memory SQLite database, the
// core and its data layer (parts 358, 126: the permissions of the users' roles, the tenants'
// feature values) over another, the other services of the host kept in memory, and a reporting
// server on this machine that keeps cubes in memory.

[DependsOn(typeof(UiPathAnalyticsDataModule), typeof(UiPathDataModule))]
public class AnalyticsTestModule : AbpModule
{
}

internal sealed class AnalyticsTestHost : IDisposable
{
    private readonly AbpBootstrapper _bootstrapper;
    private readonly SQLiteConnection _insights;
    private readonly SQLiteConnection _orchestrator;

    private readonly string _insightsConnection;

    public AnalyticsTestHost(Action<AnalyticsTestHost> arrange = null)
    {
        Settings["Insights.Portal.BaseUrl"] = Server.Address;
        Settings["Insights.Portal.AdminPassword"] = Server.AdminPassword;
        arrange?.Invoke(this);
        var insights = _insightsConnection = $"FullUri=file:p007-{Guid.NewGuid():N}?mode=memory&cache=shared;BinaryGUID=False";
        _insights = new SQLiteConnection(insights);
        _insights.Open();
        using (var db = new UiPathAnalyticsDbContext(insights))
        {
            P126.OrchestratorDataAccessTests.CreateTables(db);
        }

        // The Insights database's own tables and views that the analytics reads name.
        Insights("CREATE TABLE [RobotLogs] ([TenantId] integer, [ProcessName] text, [OrganizationUnitId] integer)");
        Insights("CREATE TABLE [QueueItems] ([TenantId] integer, [QueueName] text, [OrganizationUnitId] integer)");
        Insights("CREATE TABLE [vwProcessGroups] ([TenantId] integer, [Cube] text, [GroupName] text)");
        Insights("CREATE TABLE [vwQueueGroups] ([TenantId] integer, [Cube] text, [GroupName] text)");
        Insights("CREATE TABLE [Settings] ([TenantId] integer, [Name] text, [Value] text)");
        PerProcessTables.ForEach(p => Insights("INSERT INTO [RobotLogs] VALUES (1, {0}, {1})", p.ProcessName, p.OrganizationUnitId));
        PerQueueTables.ForEach(q => Insights("INSERT INTO [QueueItems] VALUES (1, {0}, {1})", q.QueueName, q.OrganizationUnitId));
        ProcessGroups.ForEach(g => Insights("INSERT INTO [vwProcessGroups] VALUES (1, {0}, {1})", g.Cube, g.GroupName));
        QueueGroups.ForEach(g => Insights("INSERT INTO [vwQueueGroups] VALUES (1, {0}, {1})", g.Cube, g.GroupName));
        foreach (var setting in AnalyticsSettings)
        {
            Insights("INSERT INTO [Settings] VALUES (1, {0}, {1})", setting.Key, setting.Value);
        }

        var orchestrator = $"FullUri=file:p007-{Guid.NewGuid():N}?mode=memory&cache=shared;BinaryGUID=False";
        _orchestrator = new SQLiteConnection(orchestrator);
        _orchestrator.Open();
        using (var db = new P126.SqliteOrchestratorContext(orchestrator))
        {
            P126.OrchestratorDataAccessTests.CreateTables(db);
        }

        _bootstrapper = AbpBootstrapper.Create<AnalyticsTestModule>(options => options.IocManager = new IocManager());
        var container = _bootstrapper.IocManager.IocContainer;
        container.Register(
            Component.For<ISettingsProvider>().Instance(Proxy.Of<ISettingsProvider>(call => call.Method.Name switch
            {
                nameof(ISettingsProvider.GetAppSettingsValue) => AppSettings.GetValueOrDefault((string)call.Arguments[0]),
                nameof(ISettingsProvider.GetConnectionString) => (string)call.Arguments[0] switch { "Insights" => insights, "Default" => orchestrator, _ => null },
                _ => null,
            })),
            Component.For<UiPathDbContext>().ImplementedBy<P126.SqliteOrchestratorContext>().LifestyleTransient(),
            Component.For<IUiSettingManager>().Instance(Proxy.Of<IUiSettingManager>(call => Task.FromResult(
                Settings.TryGetValue((string)call.Arguments[0], out var value) ? value : null))),
            Component.For<ITenantCache>().Instance(Proxy.Of<ITenantCache>(call =>
                new TenantCacheItem { Id = (int)call.Arguments[0], TenancyName = Tenants.Single(t => t.Id == (int)call.Arguments[0]).Name })),
            Component.For<ITenantManager>().Instance(Proxy.Of<ITenantManager>(call =>
                Task.FromResult(Tenants.SingleOrDefault(t => t.Id == (int)call.Arguments[0])))),
            Component.For<IUserManager>().Instance(Proxy.Of<IUserManager>(call =>
                Task.FromResult(Users.SingleOrDefault(u => u.Id == (long)call.Arguments[0])))),
            Component.For<IHostLicenseManager>().Instance(Proxy.Of<IHostLicenseManager>(call =>
                Task.FromResult(License))),
            Component.For<ITelemetryProvider>().Instance(Proxy.Of<ITelemetryProvider>(call =>
            {
                Events.Add(((string)call.Arguments[0], (IDictionary<string, string>)call.Arguments[1], (IDictionary<string, double>)call.Arguments[2]));
                return null;
            })),
            Component.For<IUiPathRepository<UiJobEvent>>().Instance(JobEvents),
            Component.For<IUiPathRepository<UiQueueItemEvent>>().Instance(new ListRepository<UiQueueItemEvent>()),
            Component.For<IUiPathRepository<UiLicenseLog>>().Instance(new ListRepository<UiLicenseLog>()),
            Component.For<IUiPathRepository<UiRobotLicenseLog>>().Instance(new ListRepository<UiRobotLicenseLog>()));
        _bootstrapper.Initialize();

        // Tenant 1 has the analytics on: its stored value of the feature.
        AsyncHelper.RunSync(() => Resolve<IUiFeatureValueStore>().SetTenantFeatureValueAsync(1, "Insights.Enabled", bool.TrueString));
    }

    public InMemoryReportingServer Server { get; } = new InMemoryReportingServer();

    public Dictionary<string, string> AppSettings { get; } = new Dictionary<string, string>
    {
        ["Insights.ModuleEnabled"] = "true",
        ["Insights.TableCreationRetryCount"] = "1",
        ["Insights.TableCreationRetryPeriod"] = "1",
    };

    public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

    /// <summary>
    /// Rows of the Insights database's settings, processes (their robot logs), queues (their
    /// items) and groups of tenant 1, stored as the host starts.
    /// </summary>
    public Dictionary<string, string> AnalyticsSettings { get; } = new Dictionary<string, string>();

    public List<UiTenant> Tenants { get; } = new List<UiTenant> { new UiTenant { Id = 1, Name = "Acme" } };

    public List<UiUser> Users { get; } = new List<UiUser>();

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

    /// <summary>
    /// Gives the user of tenant 1 a new role that has the permissions granted.
    /// </summary>
    public async Task GrantAsync(long userId, params string[] permissions)
    {
        var unitOfWorkManager = Resolve<IUnitOfWorkManager>();
        using var unitOfWork = unitOfWorkManager.Begin();
        using (unitOfWorkManager.Current.SetTenantId(1))
        {
            var roleId = await Resolve<IRepository<UiRole>>().InsertAndGetIdAsync(new UiRole(1, "Analytics", "Analytics"));
            await Resolve<IRepository<UserRole, long>>().InsertAsync(new UserRole(1, userId, roleId));
            foreach (var permission in permissions)
            {
                Resolve<IDbContextProvider<UiPathDbContext>>().GetDbContext().Database
                    .ExecuteSqlCommand("INSERT INTO [Permissions] ([Name], [IsGranted], [RoleId]) VALUES (@p0, 1, @p1)", permission, roleId);
            }

            await unitOfWork.CompleteAsync();
        }
    }

    public IIocManager IocManager => _bootstrapper.IocManager;

    public void Insights(string sql, params object[] parameters)
    {
        using var db = new UiPathAnalyticsDbContext(_insightsConnection);
        db.Database.ExecuteSqlCommand(sql, parameters);
    }

    public void Dispose()
    {
        Server.Dispose();
        _bootstrapper.Dispose();
        _insights.Dispose();
        _orchestrator.Dispose();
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
/// A reporting server over HTTP on this machine with cubes in memory: it answers the client's
/// routes once it is signed in (password <see cref="AdminPassword"/>); added datasets join their
/// cube (their columns get oids), builds are recorded, and the data sources of a server are
/// whatever the test sets.
/// </summary>
internal sealed class InMemoryReportingServer : IDisposable
{
    private readonly HttpListener _listener;

    public InMemoryReportingServer()
    {
        _listener = LoopbackPort.Http(out var address);
        Address = address;
        _ = Task.Run(ServeAsync);
    }

    public string Address { get; }

    public string AdminPassword => "p-admin";

    /// <summary>
    /// The token the sign-in answers and the calls must carry; a new one refuses the old.
    /// </summary>
    public string Token { get; set; } = "t-admin";

    public int SignIns { get; private set; }

    public List<GetElasticubesResponse> Elasticubes { get; } = new List<GetElasticubesResponse>();

    public Dictionary<string, Elasticube> Cubes { get; } = new Dictionary<string, Elasticube>();

    public Dictionary<string, GetDataSourceResponse[]> DataSources { get; } = new Dictionary<string, GetDataSourceResponse[]>();

    public Dictionary<string, GetBuildLogResponse[]> BuildLogs { get; } = new Dictionary<string, GetBuildLogResponse[]>();

    public List<string> SchemaColumns { get; } = new List<string> { "Id", "Message" };

    public List<AddDatasetToElasticubeRequestParameters> AddedDatasets { get; } = new List<AddDatasetToElasticubeRequestParameters>();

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

    public void Dispose() => _listener.Close();

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            var request = context.Request;
            var body = await new System.IO.StreamReader(request.InputStream).ReadToEndAsync();
            var path = request.Url!.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            object answer;
            var status = 200;
            if (string.Join("/", path) == "api/v1/authentication/login")
            {
                var form = System.Web.HttpUtility.ParseQueryString(body);
                SignIns++;
                (status, answer) = form["password"] == AdminPassword ? (200, new { access_token = Token }) : (401, null);
            }
            else if (request.Headers["Authorization"] != "Bearer " + Token)
            {
                (status, answer) = (401, null);
            }
            else
            {
                lock (this)
                {
                    answer = Answer(request.HttpMethod, path, request.QueryString, body == "" ? null : JToken.Parse(body));
                }
            }

            context.Response.StatusCode = status;
            var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            await context.Response.OutputStream.WriteAsync(json);
            context.Response.Close();
        }
    }

    private object Answer(string method, string[] path, System.Collections.Specialized.NameValueCollection query, JToken body)
    {
        string Record(string call)
        {
            Calls.Add(call);
            return null;
        }

        switch (method, string.Join("/", path.Take(3)), path.Length)
        {
            case ("GET", "api/v1/users", 3):
                return UserIds.TryGetValue(query["email"]!, out var userId) ? new[] { new { _id = userId } } : Array.Empty<object>();
            case ("GET", "api/v1/groups", 3):
                return GroupIds.TryGetValue(query["name"]!, out var groupId) ? new[] { new { _id = groupId } } : Array.Empty<object>();
            case ("GET", "api/roles/contributor" or "api/roles/consumer", 3):
                return new { _id = "role-" + path[2] };
            case ("POST", "api/v1/users", 3):
                UserIds[(string)body["email"]] = "u-new";
                Record($"create {body["email"]} {(string)body["roleId"] == "role-contributor"} {body["preferences"]["language"]}");
                return new { _id = "u-new" };
            case ("PATCH", "api/v1/users", 4):
                return Record($"edit {path[3]} {body["email"]} {(string)body["roleId"] == "role-contributor"} {body["preferences"]["language"]}");
            case ("DELETE", "api/v1/users", 4):
                return Record($"delete {path[3]}");
            case ("GET", "api/v1/users", 4):
                return new { groups = UserGroups.GetValueOrDefault(path[3]) };
            case ("POST" or "DELETE", _, 4) when path[1] == "groups" && path[3] == "users":
                return Record($"{(method == "POST" ? "join" : "leave")} {path[2]} {body[0]}");
            case ("GET", "api/v1/settings", _):
                return new { sharedSecret = SharedSecret };
            case ("GET", "api/v1/elasticubes", 4) when path[3] == "getElasticubes":
                return Elasticubes;
            case ("POST", "api/v1/elasticubes", 5) when path[4] == "startBuild":
                Builds.Add(path[3]);
                return null;
            case ("GET", "api/elasticubes/servers", 5):
                return DataSources.GetValueOrDefault(path[3]) ?? new GetDataSourceResponse[0];
            case ("POST", "api/v1/live_connectors", 4):
                SchemaRequests.Add(body["connectionData"]["connection"].ToObject<TableSchemaDetailsConnection>());
                return new { columns = SchemaColumns.Select((name, index) => new ConnectorSchemaResponseTableColumn { ColumnName = name, ColumnOrder = index, DbType = 8 }) };
            case ("POST", "api/v2/ecm", 3):
                return new { data = Ecm(body) };
            default:
                throw new InvalidOperationException($"{method} {string.Join("/", path)}");
        }
    }

    private object Ecm(JToken request)
    {
        var variables = request["variables"];
        var query = (string)request["query"];
        if (query.Contains("elasticubeByOid"))
        {
            return new { elasticube = Cubes.GetValueOrDefault((string)variables["cubeOid"]) };
        }

        if (query.Contains("getRecentBuildLogs"))
        {
            return new { getRecentBuildLogs = BuildLogs.GetValueOrDefault((string)variables["elasticubeOid"]) };
        }

        if (query.Contains("setTableBuildBehavior"))
        {
            BuildBehaviors.Add(((string)variables["elasticubeOid"], (string)variables["tableOid"], variables["buildBehavior"].ToObject<TableBuildBehavior>()));
            return new { table = new { oid = (string)variables["tableOid"] } };
        }

        var parameters = variables.ToObject<AddDatasetToElasticubeRequestParameters>();
        AddedDatasets.Add(parameters);
        foreach (var column in parameters.Tables.SelectMany(t => t.Columns))
        {
            column.Oid = Guid.NewGuid().ToString();
        }

        var cube = Cubes[parameters.ElasticubeOid];
        cube.Datasets = cube.Datasets.Append(new Dataset { Oid = parameters.SuggestedOid, Schema = new DatasetSchema { Tables = parameters.Tables.Cast<Table>().ToList() } }).ToArray();
        return new { dataset = new { oid = parameters.SuggestedOid } };
    }
}
