using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P036;
using Enterprise.Tests.P079;
using Enterprise.Tests.P091;
using Enterprise.Tests.P344;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Redmine.Connector;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.Persistence;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace Enterprise.Tests.P112;

// Test helpers: the connector's services as its plug-in initializer registers them in the program's
// host, on a SQLite database in memory, with Redmine as a loopback server and the app's own services
// (core connectors, capabilities, attachments, masking, telemetry) answered in memory.

/// <summary>
/// An interface whose calls are recorded and answered by a function of the method name.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private Func<string, object[], object> _answer;

    public List<(string Method, object[] Args)> Calls { get; } = new();

    public static (T Service, Fake<T> Fake) Create(Func<string, object[], object> answer = null)
    {
        var service = Create<T, Fake<T>>();
        var fake = (Fake<T>)(object)service;
        fake._answer = answer ?? ((_, _) => null);
        return (service, fake);
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        Calls.Add((method.Name, args));
        return _answer(method.Name, args);
    }
}

internal sealed class RedmineTestHost : IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<RawMessage> _messages = new();
    private LoopbackHttpServer _redmine;

    public RedmineTestHost()
    {
        _connection.Open();
        var services = TmhTestServices.Create();
        var plugin = new JiraTestHost.Builder(services, _connection);
        new RedminePluginInitializer().Initialize(plugin);
        services.AddSingleton(new MapperConfiguration(mc => plugin.Profiles.ForEach(p => mc.AddProfile(p))).CreateMapper());
        services.AddSingleton<IBackgroundTaskService<RedmineBackgroundTask>>(_ => TaskService);
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddSingleton<IHttpClientFactory, Clients>();
        services.AddSingleton<IDataProtectionService, ReversingProtection>();
        services.AddSingleton<ITenantInfoService>(Tenants);
        services.AddSingleton(Fake<IMaintenanceStateCache>.Create((m, _) => Maintenance).Service);
        (var telemetry, Telemetry) = Fake<ITmhTelemetry>.Create();
        services.AddSingleton(telemetry);
        services.AddSingleton<IServiceProxy<IConnectorCapabilityService>>(new ServiceProxy<IConnectorCapabilityService>(Fake<IConnectorCapabilityService>.Create((_, _) =>
            Task.FromResult<IEnumerable<Guid>>(DefectConnections.ToList())).Service));
        services.AddSingleton<IServiceProxy<IConnectorService>>(new ServiceProxy<IConnectorService>(Fake<IConnectorService>.Create((_, args) =>
            Task.FromResult<IEnumerable<ConnectorDto>>(CoreConnectors.Where(c => c.TypeAsString == (string)args[0]).ToList())).Service));
        services.AddSingleton<IServiceProxy<IDefectAttachmentFacade>>(new ServiceProxy<IDefectAttachmentFacade>(Fake<IDefectAttachmentFacade>.Create((_, _) =>
            Task.FromResult<IEnumerable<AttachmentContentDto>>(Attachments)).Service));
        services.AddSingleton<IMaskingService, PasswordMask>();

        Provider = services.BuildServiceProvider();
        Tasks = new InMemoryQueueStore<RedmineBackgroundTask>(new BackgroundTaskQueueConfig { QueueName = "T" });
        var unitsOfWork = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy());
        var taskServices = new BackgroundTaskServices(new TestHandlerFactory(), unitsOfWork, new TaskServicesContextFactory(Provider), schedulerFactory: new CronSchedulerFactory(),
            unitOfWorkExecutionStrategy: new DefaultUnitOfWorkExecutionStrategy(unitsOfWork));
        var enabled = Options.Create(new BasicConfiguration { EnableBackgroundTasks = true });
        TaskService = new TmBackgroundTaskService<RedmineBackgroundTask>(Tasks, new TmBackgroundTaskRunnerService<RedmineBackgroundTask>(Tasks, taskServices, Accessor), taskServices,
            new OptionsMonitor(enabled.Value));
        ((ServiceProvider)Provider).GetRequiredService<ISimpleServiceBus>().SubscribeToRawMessages(new Monitor(_messages));

        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<RedmineConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public IServiceProvider Provider { get; }
    public InMemoryQueueStore<RedmineBackgroundTask> Tasks { get; }
    public TmBackgroundTaskService<RedmineBackgroundTask> TaskService { get; }
    public TestTenantInfoService Tenants { get; } = new();
    public Fake<ITmhTelemetry> Telemetry { get; }
    public MaintenanceModeState Maintenance { get; set; } = new();
    public List<Guid> DefectConnections { get; } = new();
    public List<ConnectorDto> CoreConnectors { get; } = new();
    public List<AttachmentContentDto> Attachments { get; } = new();
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();
    public string RedmineUrl => _redmine?.Url;
    public List<(string Method, string PathAndQuery, string Authorization, string Body)> RedmineRequests { get; } = new();

    public IOperationContextAccessor Accessor => Provider.GetRequiredService<IOperationContextAccessor>();

    /// <summary>
    /// Runs as a request of the test's tenant would.
    /// </summary>
    public IDisposable AsTenant() => Accessor.SetScoped(c => c.WithTenant(TenantId, "acme"));

    /// <summary>
    /// Serves Redmine's REST calls on loopback with the answer for each path and query.
    /// </summary>
    public async Task ServeRedmineAsync(Func<string, (int Status, string Json)> answer)
    {
        _redmine = await LoopbackHttpServer.StartAsync(async context =>
        {
            var body = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
            var pathAndQuery = context.Request.Path + context.Request.QueryString;
            lock (RedmineRequests)
            {
                RedmineRequests.Add((context.Request.Method, pathAndQuery, context.Request.Headers.Authorization, body));
            }
            var (status, json) = answer(pathAndQuery);
            context.Response.StatusCode = status;
            await context.Response.WriteAsync(json);
        });
    }

    public T Get<T>(IServiceScope scope) => scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// The messages of type T sent or published on the service bus, in order.
    /// </summary>
    public List<T> Messages<T>() => _messages.Where(m => m.MessageType == typeof(T).ToString())
        .Select(m => JsonConvert.DeserializeObject<T>(m.SerializedMessage)).ToList();

    public async ValueTask DisposeAsync()
    {
        if (_redmine != null)
        {
            await _redmine.DisposeAsync();
        }
        await ((ServiceProvider)Provider).DisposeAsync();
        _connection.Dispose();
    }

    /// <summary>
    /// The program's units of work run on SQL Server; here each one saves the scope's SQLite context.
    /// </summary>
    private sealed class ContextUnitsOfWork(RedmineConnectorDbContext context) : IUnitOfWorkProvider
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
        public SettingDto Mask(SettingDto setting) => setting;

        public IEnumerable<UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldDto> Mask(IEnumerable<UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldDto> formFields) =>
            formFields.Select(f => f.Key == "password" ? f.SetValue("***") : f).ToList();
    }

    private sealed class Monitor(List<RawMessage> messages) : UiPath.TestManagementHub.Common.Messaging.IHandle<RawMessage>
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
