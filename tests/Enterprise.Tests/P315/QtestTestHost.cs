using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P036;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Enterprise.Tests.P344;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.Qtest.Connector;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace Enterprise.Tests.P315;

// Test helpers: the connector's services as its plug-in initializer registers them through the
// host's plug-in builder (the web host, part 231, is not built), on a SQLite database in memory,
// with the test management server as a loopback HTTP server and the app's own services
// (capabilities, core queries, orchestrator, attachments, masking, routing) answered in memory.

/// <summary>
/// The host's plug-in builder as far as these tests need it: handlers and contexts are scoped
/// registrations, profiles, background task tables, controllers and token policies are recorded.
/// </summary>
internal sealed class TestPluginBuilder(IServiceCollection services, DbContextOptions options) : IPluginBuilder
{
    public IServiceCollection Services { get; } = services;
    public List<Type> Profiles { get; } = new();
    public List<(Type Event, Type Handler)> EventHandlers { get; } = new();
    public Dictionary<string, Type> CommandHandlers { get; } = new();
    public List<Type> TaskHandlers { get; } = new();
    public List<(Type Task, string Table, string Schema)> BackgroundTasks { get; } = new();
    public List<Assembly> ControllerAssemblies { get; } = new();
    public List<(Type Checker, string Policy)> TokenPolicies { get; } = new();

    public IPluginBuilder AddEventHandler<TEvent, THandler>() where TEvent : EventBase where THandler : class, IConnectorEventHandler<TEvent>
    {
        EventHandlers.Add((typeof(TEvent), typeof(THandler)));
        Services.AddScoped<THandler>();
        return this;
    }

    public IPluginBuilder AddCommandHandler<TCommand, THandler>(string domain) where TCommand : DomainCommandBase where THandler : class, IConnectorCommandHandler<TCommand>
    {
        CommandHandlers.Add(domain, typeof(THandler));
        Services.AddScoped<THandler>();
        return this;
    }

    public IPluginBuilder AddControllers(Assembly assembly)
    {
        ControllerAssemblies.Add(assembly);
        return this;
    }

    public IPluginBuilder AddTokenAuthorization<TTokenCheckService>(string validTokenPolicy) where TTokenCheckService : ITokenCheckService
    {
        TokenPolicies.Add((typeof(TTokenCheckService), validTokenPolicy));
        return this;
    }

    public IPluginBuilder AddDbContext<TDbContext>(Func<IContextPropertiesProvider, DbContextOptions, TDbContext> dbContextInstanceFactory) where TDbContext : DbContextBase
    {
        Services.AddScoped(s => dbContextInstanceFactory(s.GetRequiredService<IContextPropertiesProvider>(), options));
        return this;
    }

    public IPluginBuilder AddHostedService<T>() where T : BackgroundService => throw new NotSupportedException();

    public IPluginBuilder AddMapperProfile<TProfile>() where TProfile : Profile
    {
        Profiles.Add(typeof(TProfile));
        return this;
    }

    public IPluginBuilder AddBackgroundTasks<TTask>(string tableName, string schemaName) where TTask : class, IBackgroundTaskInfo, new()
    {
        BackgroundTasks.Add((typeof(TTask), tableName, schemaName));
        return this;
    }

    public void AddTaskHandler<T>() where T : class, IBackgroundTaskHandler
    {
        TaskHandlers.Add(typeof(T));
        Services.AddTransient<T>();
    }
}

internal sealed class QtestTestHost : IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<RawMessage> _messages = new();
    private LoopbackHttpServer _qtest;

    public QtestTestHost()
    {
        _connection.Open();
        var plugin = new ServiceCollection();
        Builder = new TestPluginBuilder(plugin, new DbContextOptionsBuilder().UseSqlite(_connection).Options);
        new QtestPluginInitializer().Initialize(Builder);

        var services = TmhTestServices.Create(mc => Builder.Profiles.ForEach(p => mc.AddProfile(p)));
        foreach (var registration in plugin)
        {
            services.Add(registration);
        }
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddSingleton<IHttpClientFactory, Clients>();
        services.AddSingleton<IDataProtectionService, ReversingProtection>();
        services.AddSingleton<IMaskingService, PasswordMask>();
        services.AddSingleton(Fake<IApplicationRoutingService>.Create((_, args) => "https://tmh.example/tenant" + args[0]).Service);
        (var capabilities, Capabilities) = Fake<IConnectorCapabilityService>.Create((method, args) => method == "CheckConnectionCapabilityAsync"
            ? Task.FromResult(CapableConnections.Contains((Guid)args[0]))
            : Task.FromResult<IEnumerable<Guid>>(CapableConnections.ToList()));
        services.AddSingleton<IServiceProxy<IConnectorCapabilityService>>(new ServiceProxy<IConnectorCapabilityService>(capabilities));
        services.AddSingleton<IServiceProxy<IDefectAttachmentFacade>>(new ServiceProxy<IDefectAttachmentFacade>(Fake<IDefectAttachmentFacade>.Create((_, _) =>
            Task.FromResult<IEnumerable<AttachmentContentDto>>(Attachments)).Service));
        services.AddSingleton<IServiceProxy<ITestExecutionQueryService>>(new ServiceProxy<ITestExecutionQueryService>(Fake<ITestExecutionQueryService>.Create((_, _) =>
            Task.FromResult(Execution)).Service));
        services.AddSingleton<IServiceProxy<ITestCaseLogQueryService>>(new ServiceProxy<ITestCaseLogQueryService>(Fake<ITestCaseLogQueryService>.Create((_, args) =>
            Task.FromResult<IEnumerable<UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestCaseLogDto>>(
                TestCaseLogs.Where(l => ((IEnumerable<Guid>)args[1]).Contains(l.TestCaseId)).ToList())).Service));
        services.AddSingleton<IServiceProxy<IOrchestratorSharedService>>(new ServiceProxy<IOrchestratorSharedService>(new Orchestrator(this)));

        Provider = services.BuildServiceProvider();
        Tasks = new InMemoryQueueStore<QtestBackgroundTask>(new BackgroundTaskQueueConfig { QueueName = "T" });
        var unitsOfWork = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy());
        var taskServices = new BackgroundTaskServices(new TestHandlerFactory(), unitsOfWork, new TaskServicesContextFactory(Provider), schedulerFactory: new CronSchedulerFactory(),
            unitOfWorkExecutionStrategy: new DefaultUnitOfWorkExecutionStrategy(unitsOfWork));
        var enabled = new BasicConfiguration { EnableBackgroundTasks = true };
        TaskService = new TmBackgroundTaskService<QtestBackgroundTask>(Tasks, new TmBackgroundTaskRunnerService<QtestBackgroundTask>(Tasks, taskServices, Accessor), taskServices,
            new OptionsMonitor(enabled));
        Provider.GetRequiredService<ISimpleServiceBus>().SubscribeToRawMessages(new Monitor(_messages));

        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<QtestConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public TestPluginBuilder Builder { get; }
    public ServiceProvider Provider { get; }
    public InMemoryQueueStore<QtestBackgroundTask> Tasks { get; }
    public TmBackgroundTaskService<QtestBackgroundTask> TaskService { get; }
    public Fake<IConnectorCapabilityService> Capabilities { get; }
    public List<Guid> CapableConnections { get; } = new();
    public List<AttachmentContentDto> Attachments { get; } = new();
    public UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto Execution { get; set; }
    public List<UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestCaseLogDto> TestCaseLogs { get; } = new();
    public List<UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.TestCaseAssertionDto> Assertions { get; } = new();
    public List<AttachmentContentDto> Screenshots { get; } = new();
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();
    public string QtestUrl => _qtest?.Url;
    public List<(string Method, string PathAndQuery, string Authorization, string Body)> QtestRequests { get; } = new();

    public IOperationContextAccessor Accessor => Provider.GetRequiredService<IOperationContextAccessor>();

    /// <summary>
    /// Runs as a request of the test's tenant would.
    /// </summary>
    public IDisposable AsTenant() => Accessor.SetScoped(c => c.WithTenant(TenantId, "acme"));

    /// <summary>
    /// Serves the test management server's REST calls on loopback with the answer for each method
    /// and path with query; sign-in always hands out the same token pair.
    /// </summary>
    public async Task ServeQtestAsync(Func<string, string, (int Status, string Json)> answer)
    {
        _qtest = await LoopbackHttpServer.StartAsync(async context =>
        {
            var body = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
            var pathAndQuery = context.Request.Path + context.Request.QueryString;
            lock (QtestRequests)
            {
                QtestRequests.Add((context.Request.Method, pathAndQuery, context.Request.Headers.Authorization, body));
            }
            var (status, json) = pathAndQuery == "/oauth/token"
                ? (200, "{\"access_token\":\"A1\",\"refresh_token\":\"R1\"}")
                : answer(context.Request.Method, pathAndQuery);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(json ?? "{}");
        });
    }

    public List<(string Method, string PathAndQuery, string Authorization, string Body)> Requests(string method, string pathPrefix) =>
        QtestRequests.Where(r => r.Method == method && r.PathAndQuery.StartsWith(pathPrefix)).ToList();

    public T Get<T>(IServiceScope scope) => scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// The messages of type T sent or published on the service bus, in order.
    /// </summary>
    public List<T> Messages<T>() => _messages.Where(m => m.MessageType == typeof(T).ToString())
        .Select(m => JsonConvert.DeserializeObject<T>(m.SerializedMessage)).ToList();

    public async ValueTask DisposeAsync()
    {
        if (_qtest != null)
        {
            await _qtest.DisposeAsync();
        }
        await Provider.DisposeAsync();
        _connection.Dispose();
    }

    /// <summary>
    /// The program's units of work run on SQL Server; here each one saves the scope's SQLite context.
    /// </summary>
    private sealed class ContextUnitsOfWork(QtestConnectorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = null) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => Create();
    }

    private sealed class Clients : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new();
    }

    private sealed class ReversingProtection : IDataProtectionService
    {
        public Task<string> ProtectAsync(string plainText) => Task.FromResult(new string(plainText.Reverse().ToArray()));
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(new string(protectedString.Reverse().ToArray()));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) => throw new NotSupportedException();
    }

    /// <summary>
    /// Shows a stored password as the mask that the configuration form sends back unchanged.
    /// </summary>
    private sealed class PasswordMask : IMaskingService
    {
        public UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.SettingDto Mask(UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.SettingDto setting) => setting;

        public IEnumerable<UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldDto> Mask(IEnumerable<UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldDto> formFields) =>
            formFields.Select(f => f.Key == "password" ? f.SetValue("***") : f).ToList();
    }

    /// <summary>
    /// The orchestrator's run of each test case log: its assertions and their screenshots.
    /// </summary>
    private sealed class Orchestrator(QtestTestHost host) : IOrchestratorSharedService
    {
        public Task<UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.TestExecutionIdWithFolderKeysDto> GetTestCaseExecutionIdAndFolderKeysAsync(Guid testCaseId, Guid testExecutionId, string variationId, bool throwIfTestCaseExecutionNotFound = true) =>
            Task.FromResult(new UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.TestExecutionIdWithFolderKeysDto { TestCaseExecutionId = 1 });

        public Task<IEnumerable<UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.TestCaseAssertionDto>> GetAssertionsByTestCaseLogAsync(UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.TestExecutionIdWithFolderKeysDto testExecutionInfo) =>
            Task.FromResult<IEnumerable<UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.TestCaseAssertionDto>>(host.Assertions);

        public async IAsyncEnumerable<AttachmentContentDto> GetScreenshotsByTestCaseLogAsync(List<long> assertionIds, UiPath.TestManagementHub.Orchestrator.Api.DTOs.FolderKeysDto folderKeys)
        {
            foreach (var screenshot in host.Screenshots)
            {
                await Task.Yield();
                yield return screenshot;
            }
        }

        public Task<(System.IO.Stream stream, string integrityHash)> GetScreenshotAsStreamByAssertionIdAsync(Guid testExecutionId, long testAssertionId) => throw new NotSupportedException();
        public Task<IEnumerable<T>> GetRobotLogsByTestCaseLogAsync<T>(Guid testCaseId, Guid testExecutionId, string variationId) where T : UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.RobotLogDto => throw new NotSupportedException();
        public ValueTask<bool> HasTestAutomationLicense() => throw new NotSupportedException();
        public ValueTask<bool> IsS2SEnabledAsync() => throw new NotSupportedException();
        public Task<bool> IsAdmin(string userKey) => throw new NotSupportedException();
    }

    private sealed class Monitor(List<RawMessage> messages) : IHandle<RawMessage>
    {
        public Task Handle(RawMessage message)
        {
            messages.Add(message);
            return Task.CompletedTask;
        }
    }

    private sealed class OptionsMonitor(BasicConfiguration value) : IOptionsMonitor<BasicConfiguration>
    {
        public BasicConfiguration CurrentValue => value;
        public BasicConfiguration Get(string name) => value;
        public IDisposable OnChange(Action<BasicConfiguration, string> listener) => null;
    }
}
