using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P036;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.XRay.Connector.Persistence;

namespace Enterprise.Tests.P189;

// Test helpers: the Xray plug-ins loaded as the program's plug-in manager loads them (in order of
// priority, into one service collection), on a SQLite database in memory, with Jira and Xray as one
// loopback server.

internal sealed class XRayTestHost : IPluginBuilder, IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<Type> _profiles = new();
    private LoopbackHttpServer _server;

    public XRayTestHost(Action<IServiceCollection> register, params IPluginInitializer[] plugins)
    {
        _connection.Open();
        Services = TmhTestServices.Create();
        Services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>()
            .AddSingleton<IHttpClientFactory, Clients>()
            .AddSingleton<IDataProtectionService, ReversingProtection>()
            .AddSingleton(Options.Create(new XrayConfiguration()))
            .AddSingleton<IServiceProxy<IConnectorCapabilityService>>(new ServiceProxy<IConnectorCapabilityService>(Fake<IConnectorCapabilityService>.Create().Service));
        register(Services);
        foreach (var plugin in plugins.OrderBy(p => p.Priority))
        {
            plugin.Initialize(this);
        }
        Services.AddSingleton(new MapperConfiguration(mc => _profiles.ForEach(mc.AddProfile)).CreateMapper());
        Provider = Services.BuildServiceProvider();

        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<XRayConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public IServiceCollection Services { get; }
    public IServiceProvider Provider { get; private set; }
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();
    public List<Type> Controllers { get; } = new();
    public List<string> TokenPolicies { get; } = new();
    public List<(string Method, string PathAndQuery, string Authorization, string Body)> Requests { get; } = new();
    public string Url => _server?.Url;

    public IDisposable AsTenant() => Provider.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c.WithTenant(TenantId, "acme"));

    /// <summary>
    /// Serves Jira's and Xray's REST calls on loopback with the answer for each method and path;
    /// the cloud's URL is this server's /api/v2/.
    /// </summary>
    public async Task ServeAsync(Func<string, string, (int Status, string Json)> answer)
    {
        _server = await LoopbackHttpServer.StartAsync(async context =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            lock (Requests)
            {
                Requests.Add((context.Request.Method, context.Request.Path + context.Request.QueryString, context.Request.Headers.Authorization, body));
            }
            var (status, json) = answer(context.Request.Method, context.Request.Path);
            context.Response.StatusCode = status;
            await context.Response.WriteAsync(json);
        });
        Provider.GetRequiredService<IOptions<XrayConfiguration>>().Value.CloudServerUrl = _server.Url + "/api/v2/";
    }

    public async Task<T> InScopeAsync<T>(Func<IServiceProvider, Task<T>> work)
    {
        using var tenant = AsTenant();
        using var scope = Provider.CreateScope();
        return await work(scope.ServiceProvider);
    }

    public Task InScopeAsync(Func<IServiceProvider, Task> work) => InScopeAsync(async s => { await work(s); return 0; });

    public async ValueTask DisposeAsync()
    {
        if (_server != null)
        {
            await _server.DisposeAsync();
        }
        await ((ServiceProvider)Provider).DisposeAsync();
        _connection.Dispose();
    }

    public IPluginBuilder AddEventHandler<TEvent, THandler>() where TEvent : EventBase where THandler : class, IConnectorEventHandler<TEvent>
    {
        Services.AddScoped<THandler>();
        return this;
    }

    public IPluginBuilder AddCommandHandler<TCommand, THandler>(string domain) where TCommand : DomainCommandBase where THandler : class, IConnectorCommandHandler<TCommand>
    {
        Services.AddScoped<THandler>();
        return this;
    }

    public IPluginBuilder AddControllers(Assembly assembly)
    {
        Controllers.AddRange(assembly.GetTypes().Where(t => t.Name.EndsWith("Controller") && !t.IsAbstract));
        return this;
    }

    public IPluginBuilder AddTokenAuthorization<TTokenCheckService>(string validTokenPolicy) where TTokenCheckService : ITokenCheckService
    {
        TokenPolicies.Add(validTokenPolicy);
        return this;
    }

    public IPluginBuilder AddDbContext<TDbContext>(Func<IContextPropertiesProvider, DbContextOptions, TDbContext> dbContextInstanceFactory) where TDbContext : DbContextBase
    {
        Services.AddScoped(s => dbContextInstanceFactory(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        return this;
    }

    public IPluginBuilder AddHostedService<T>() where T : BackgroundService => this;

    public IPluginBuilder AddMapperProfile<TProfile>() where TProfile : Profile
    {
        _profiles.Add(typeof(TProfile));
        return this;
    }

    public IPluginBuilder AddBackgroundTasks<TTask>(string tableName, string schemaName) where TTask : class, IBackgroundTaskInfo, new() => this;

    public void AddTaskHandler<T>() where T : class, IBackgroundTaskHandler => Services.AddTransient<T>();

    /// <summary>
    /// The program's units of work run on SQL Server; here each one saves the scope's SQLite context.
    /// </summary>
    private sealed class ContextUnitsOfWork(XRayConnectorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = null) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => Create();
    }

    private sealed class Clients : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new();
    }

    /// <summary>
    /// Protects a secret by reversing it, whichever key (current or legacy) it was stored with.
    /// </summary>
    private sealed class ReversingProtection : IDataProtectionService
    {
        public Task<string> ProtectAsync(string plainText) => Task.FromResult(new string(plainText.Reverse().ToArray()));
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(new string((protectedString ?? string.Empty).Reverse().ToArray()));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) => UnprotectAsync(protectedString);
    }
}
